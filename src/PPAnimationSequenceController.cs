using BrunoMikoski.AnimationSequencer;

/// <summary>
/// The HUD panels' animation sequencer; it plays, kills and looks up steps as its base does.
/// </summary>
public class PPAnimationSequenceController : AnimationSequencerController
{
}
