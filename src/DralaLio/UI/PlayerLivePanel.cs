/*
 * Drives one HUD panel for a single player or a team. Initialization builds a lives, round-point
 * or idol-gauge display, and afterwards the panel reacts to client and modifier events broadcast
 * through the MoreMountains event system with hit, kill, score, crown, tutorial and idol
 * animations. One of the two Initialization overloads must run first; both call BaseSetup, which
 * picks a normal or mirrored layout. Scoring happens in two steps: the PlayerScored handler stores
 * ScoreToAdd and queues round-point indices, then AddScore applies them once, guarded by
 * alreadyAddedToUI. Event listening starts in OnEnable and stops in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using FMODUnity;
using DralaLio.Modifiers;
using I2.Loc;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public partial class PlayerLivePanel : MonoBehaviour, MMEventListener<DralaLioClientEvent>, MMEventListener<DralaLioModifierEvent>
    {
        /// <summary>
        /// Life icons in creation order. DecreaseLive indexes this list with liveLeft after
        /// decrementing it, so the order must match how the icons were instantiated.
        /// </summary>
        public List<PointPlayerPanel> lives;
        /// <summary>
        /// Round-point icons in creation order. The PlayerScored handler treats index i as point
        /// number i+1 and lights every unactivated index below ScoreToAdd.
        /// </summary>
        public List<RoundPointPanel> roundPoints;

        public GameObject livesHolder;
        
        public Slider IdolSlider;
        public Image IdolSliderBG;
        public Image IdolSliderFill;
        
        public EventReference idolSound;
        public bool muteIdol = false;

        public GameObject roundPointHolder;
        public GameObject roundPointHolderGrid;

        public GameObject modifierHolder;
        public RectTransform modifierBG;
        public Image modifierImage;
        public List<ModifierUIPlayer> modifiers;
        /// <summary>
        /// Stays -1 for a team panel with more than one member. Per-player events compare an
        /// unboxed byte (0 to 255) against this int, so -1 never matches, and such a panel ignores
        /// those events.
        /// </summary>
        public int playerId = -1;
        public int teamId = -1;
        public Image background, backgroundModifier;
        public Image Icon;
        /// <summary>
        /// Lives still shown, which is also the index of the next life icon DecreaseLive will
        /// remove.
        /// </summary>
        public int liveLeft;

        private int IdolCounter = 0;

        public Localize rollTip;
        public Localize kickTip;
        
        public PPAnimationSequenceController onGettingHitSequencer;
        public PPAnimationSequenceController onGettingKilledSequencer;
        public PPAnimationSequenceController onGainPointSequencer;
        public PPAnimationSequenceController onUpdateScoreSequencer;
        public PPAnimationSequenceController onRevealCrownSequencer;
        public AnimationSequencerController onLoseCrownSequencer;
        public AnimationSequencerController PulseJinxSequencer;
        
        /// <summary>
        /// Handle to the running PulseCoroutine, or null when none runs. StartPulseJinxSequencer
        /// and StopPulseJinxSequencer use it to cancel the previous loop.
        /// </summary>
        Coroutine pulseCoroutine;
        
        /// <summary>
        /// Set from the PlayerScored event, and AddScore writes it directly as the score text. It
        /// is shown as the full displayed value rather than added to the current text.
        /// </summary>
        [SerializeField] private int ScoreToAdd;
        /// <summary>
        /// Round-point indices queued by PlayerScored for AddScore to light. AddScore skips any
        /// entry whose point is already activated.
        /// </summary>
        [SerializeField] private List<int> RoundPointIndex;
        /// <summary>
        /// Reset to false on each PlayerScored and set to true once AddScore has applied the score.
        /// Until the next score arrives, further AddScore calls return immediately.
        /// </summary>
        [SerializeField] private bool alreadyAddedToUI;
        
        public Sequence addScoreSequence;
        public Sequence addScoreSequenceBis;
        
        /// <summary>
        /// Either (1,1,1) or (-1,1,1), depending on mirroring. Scale is restored to it after jinx
        /// pulses and before the gain-point animation, and the Validate methods read it.
        /// </summary>
        public Vector3 originalScale;

        public Color color;
        public Color colorText;

        /// <summary>
        /// Number of modifier icons shown. The modifier background's bottom edge sits at
        /// -(count*64)-16, so each icon adds 64 units.
        /// </summary>
        int modifiersActive;

        public RectTransform playerPanelBG;
        public TextMeshProUGUI scoreText;
        [SerializeField] 
        private ModularIcon modularIconPrefab;
        private ModularIcon modularIcon;
        [SerializeField] 
        private Sprite smilingIcon;
        [SerializeField] 
        private Sprite koIcon;

        public Transform IconHolder;
        public Image iconPrefab;

        public Image crossRoll;
        public Image crossKick;
        public Sprite checkMark;
        public Color checkMarkColor;
        public AnimationSequencerController hideTutoQuests;
        public AnimationSequencerController revealTutoQuests;

        public AnimationSequencerController hideRollSequence;
        public AnimationSequencerController hideKickSequence;

        /// <summary>
        /// Applies layout shared by both Initialization overloads. Outside the FiftyShadesOfYellow
        /// mode the tutorial tips and crosses are hidden. When mirror is set, the root is flipped
        /// on x and its children are set to (-1,1,1); under the flipped parent they appear
        /// unflipped, so text and icons still read correctly. The x targets of the named scale
        /// tweens are negated so those animations keep the flip. These edits change the sequencers'
        /// step data itself, so they stay in effect for later plays.
        /// </summary>
        private void BaseSetup(bool mirror)
        {
            if (SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode !=
                MultiplayerGameMode.FiftyShadesOfYellow)
            {
                rollTip.gameObject.SetActive(false);
                kickTip.gameObject.SetActive(false);
                crossKick.gameObject.SetActive(false);
                crossRoll.gameObject.SetActive(false);
            }

            // Tip colors are taken from color here, so callers must set color before calling this
            // method.
            rollTip.GetComponent<TextMeshProUGUI>().color = color;
            kickTip.GetComponent<TextMeshProUGUI>().color = color;

            if (mirror)
            {
                originalScale = new Vector3(-1, 1, 1);
                // Negates the crosses' current x scale instead of assigning a fixed value, so each
                // mirrored call toggles their orientation again.
                var originalCrossScale = new Vector3(-crossKick.transform.localScale.x, crossKick.transform.localScale.y, crossKick.transform.localScale.z);
                crossKick.transform.localScale = originalCrossScale;
                crossRoll.transform.localScale = originalCrossScale;
                rollTip.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.TopRight;
                rollTip.transform.localScale = originalScale;
                kickTip.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.TopRight;
                // A pivot of (1,1) anchors the kick tip at its top-right corner, which matches the
                // right-aligned text of the mirrored layout.
                kickTip.GetComponent<RectTransform>().pivot = Vector2.one;
                kickTip.transform.localScale = originalScale;

                var textScale = new Vector3(-1, 1, 1);
                
                transform.localScale = originalScale;
                modifierHolder.transform.localScale = textScale;
                scoreText.transform.localScale = textScale;
                IconHolder.transform.localScale = textScale;
                livesHolder.transform.localScale = textScale;

                // Mirrored panels sit at local x 256 and normal panels at -256.
                transform.localPosition = new Vector3(256, 0, 0);

                AnimationStepBase step = null;

                onGainPointSequencer.TryGetStepWithName("Punch", out step);
                if (step != null)
                {
                    if(step is DOTweenAnimationStep)
                    {
                        var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                        PunchScaleDOTweenAction punchAnimation = (PunchScaleDOTweenAction) dOTweenAnimationStep.Actions[0];
                    }
                }

                // Each named step's first action is cast to a scale action, and the cast throws if
                // it is another type. Negating x keeps the tween mirrored: a target of (1.2,1.2,1)
                // becomes (-1.2,1.2,1), so the panel does not snap back to unflipped while it
                // animates.
                onGettingHitSequencer.TryGetStepWithName("FirstScale", out step);
                if (step != null)
                {
                    if(step is DOTweenAnimationStep)
                    {
                        var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                        ScaleDOTweenAction scaleAnimation = (ScaleDOTweenAction) dOTweenAnimationStep.Actions[0];
                        scaleAnimation.Scale = new Vector3(-scaleAnimation.Scale.x, scaleAnimation.Scale.y, scaleAnimation.Scale.z);
                    }
                }
                
                onGettingHitSequencer.TryGetStepWithName("Scale&Rot", out step);
                if (step != null)
                {
                    if(step is DOTweenAnimationStep)
                    {
                        var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                        ScaleDOTweenAction scaleAnimation = (ScaleDOTweenAction) dOTweenAnimationStep.Actions[0];
                        scaleAnimation.Scale = new Vector3(-scaleAnimation.Scale.x, scaleAnimation.Scale.y, scaleAnimation.Scale.z);
                    }
                }
                
                onGettingKilledSequencer.TryGetStepWithName("FirstScale", out step);
                if (step != null)
                {
                    if(step is DOTweenAnimationStep)
                    {
                        var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                        ScaleDOTweenAction scaleAnimation = (ScaleDOTweenAction) dOTweenAnimationStep.Actions[0];
                        scaleAnimation.Scale = new Vector3(-scaleAnimation.Scale.x, scaleAnimation.Scale.y, scaleAnimation.Scale.z);
                    }
                }
                
                // The jinx pulse's two scale steps are negated the same way, because the pulse
                // scales the whole mirrored panel.
                PulseJinxSequencer.TryGetStepWithName("FirstScale", out step);
                if (step != null)
                {
                    if(step is DOTweenAnimationStep)
                    {
                        var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                        ScaleDOTweenAction scaleAnimation = (ScaleDOTweenAction) dOTweenAnimationStep.Actions[0];
                        scaleAnimation.Scale = new Vector3(-scaleAnimation.Scale.x, scaleAnimation.Scale.y, scaleAnimation.Scale.z);
                    }
                }
                PulseJinxSequencer.TryGetStepWithName("SecondScale", out step);
                if (step != null)
                {
                    if(step is DOTweenAnimationStep)
                    {
                        var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                        ScaleDOTweenAction scaleAnimation = (ScaleDOTweenAction) dOTweenAnimationStep.Actions[0];
                        scaleAnimation.Scale = new Vector3(-scaleAnimation.Scale.x, scaleAnimation.Scale.y, scaleAnimation.Scale.z);
                    }
                }
            }
            else
            {
                // The unmirrored layout resets the root and every counter-flipped child to unit
                // scale, so a panel that was mirrored earlier is restored.
                originalScale = new Vector3(1, 1, 1);
                transform.localScale = originalScale;
                modifierHolder.transform.localScale = new Vector3(1, 1, 1);
                scoreText.transform.localScale = new Vector3(1, 1, 1);
                IconHolder.transform.localScale = new Vector3(1, 1, 1);
                livesHolder.transform.localScale = new Vector3(1, 1, 1);

                transform.localPosition = new Vector3(-256, 0, 0);
            }
        }

        /// <summary>
        /// Sets up the panel for one player. It reads identity and colors, applies the base layout,
        /// creates the player's icon, and then builds the display that fits the game mode: tutorial
        /// crosses, life icons plus an idol gauge, or life icons plus round points. The round
        /// argument gives the number of round points, with a fallback to the mode's maximum when
        /// display is forced.
        /// </summary>
        public void Initialization(IPlayerMatch player, int lives, bool mirror = false, bool team = false,
            int round = 0, bool showModifiers = false)
        {
            var setup = player.SetupData;
            playerId = player.PlayerId;
            // A single-player panel has no team id. PlayerScored and OnPlayerSpawned still compare
            // the sender's team id against this value.
            teamId = -1;
            
            // Must be assigned before BaseSetup, which copies it into the tip texts.
            color = setup.colorPalette.mainUiColor;
            BaseSetup(mirror);

            modifiersActive = 0;

            liveLeft = lives;
            
            AddPlayerIcons(setup);

            // The chained assignment stores the highlight color in colorText too, so AddScore can
            // restore it later.
            scoreText.color = colorText = setup.colorPalette.UiHighlight;
            
            IdolCounter = 0;

            // The tutorial mode shows only the icon and the quest crosses. Lives, score and the
            // idol gauge are hidden, and the kick cross is switched on explicitly.
            if (SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode ==
                MultiplayerGameMode.FiftyShadesOfYellow)
            {
                livesHolder.gameObject.SetActive(false);
                crossKick.gameObject.SetActive(true);
                scoreText.gameObject.SetActive(false);
                IdolSlider.gameObject.SetActive(false);
            }
            else
            {
                // Team panels hide the idol gauge and tint both backgrounds with the team color.
                if (team)
                {
                    IdolSlider.gameObject.SetActive(false);
                    
                    backgroundModifier.color = setup.teamSetupData.color;
                    background.color = setup.teamSetupData.color;
                }

                // Creates one life icon per life and appends it to the lives list, so icon k
                // matches life k+1 for DecreaseLive.
                for (int i = 0; i < liveLeft; i++)
                {
                    var lifePoint = Instantiate(SingletonMB<GameType>.Instance.gameGeneralData.lifePrefab.GetComponent<PointPlayerPanel>(),
                        livesHolder.transform);
                    lifePoint.PlaySpawnAnim();
                    lifePoint.GetComponent<Image>().sprite = setup.LifeSprite;
                    this.lives.Add(lifePoint);
                }

                // In this mode the idol gauge replaces the score text. The fill and background
                // colors are saved so OnIdolDroped can restore them after the pickup glow tween.
                if (SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode ==
                    MultiplayerGameMode.FiftyShades)
                {
                    IdolSliderBG.color = player.SetupData.colorPalette.idolBG;
                    IdolSliderFill.color = player.SetupData.colorPalette.idolFill;
                    idolFillOriginalColor = player.SetupData.colorPalette.idolFill;
                    idolSliderBGColor = player.SetupData.colorPalette.idolBG;
                    IdolSlider.gameObject.SetActive(true);
                    IdolSlider.value = 0;
                    background.sprite = idolCustomBackgroundImage;
                    // Moves the right edge 90 units in to leave room for the gauge, and puts the
                    // bottom edge 20 units below its anchor.
                    background.rectTransform.offsetMax = new Vector2(-90, background.rectTransform.offsetMax.y);
                    background.rectTransform.offsetMin = new Vector2(background.rectTransform.offsetMin.x, -20);
                    scoreText.gameObject.SetActive(false);
                    idolCoroutine = StartCoroutine(IdolCoroutine());
                }
                else
                {
                    IdolSlider.gameObject.SetActive(false);
                    // Example: with round 0 and forced display where roundMaxScore is 5, five
                    // points go into the grid holder at scale 0.2. With round 2, two points go
                    // into the row holder at the prefab's scale.
                    int pointsToFill = round;
                    var rpHolder = roundPointHolder.transform;
                    if (SingletonMB<GameType>.Instance.gameModeData.forceRoundPointDisplay && round <= 0)
                    {
                        pointsToFill = SingletonMB<GameType>.Instance.gameModeData.roundMaxScore;
                    }

                    // More than two points switch to the grid holder. The same threshold shrinks
                    // each point and widens the background further below.
                    if (pointsToFill > 2)
                    {
                        rpHolder = roundPointHolderGrid.transform;
                    }


                    var roundPointPrefab = SingletonMB<GameType>.Instance.gameGeneralData.roundPointPrefab
                        .GetComponent<RoundPointPanel>();
                    for (int i = 0; i < pointsToFill; i++)
                    {
                        var panel = Instantiate(roundPointPrefab, rpHolder);
                        if (pointsToFill > 2)
                        {
                            panel.transform.localScale = Vector3.one * 0.2f;
                        }

                        panel.PlaySpawnAnim();
                        panel.Initialized(color);

                        roundPoints.Add(panel);
                    }

                    // When round points are shown, the score text and lives are hidden. The
                    // background's right edge goes to -30, or -55 for the grid. With no round
                    // points, the mode flags choose between lives, modifiers and plain score text.
                    if (pointsToFill > 0)
                    {
                        scoreText.gameObject.SetActive(false);
                        livesHolder.gameObject.SetActive(false);
                        playerPanelBG.SetRight(-30);
                        if (pointsToFill > 2)
                        {
                            playerPanelBG.SetRight(-55);
                        }
                    }
                    else
                    {
                        if (SingletonMB<GameType>.Instance.gameModeData.playerHasLives)
                        {
                            scoreText.gameObject.SetActive(false);
                            playerPanelBG.SetRight(38);
                        }
                        else if (SingletonMB<GameType>.Instance.gameModeData.showModifiers)
                        {
                            scoreText.gameObject.SetActive(false);
                            playerPanelBG.SetRight(0);
                        }
                        else
                        {
                            livesHolder.gameObject.SetActive(false);
                            playerPanelBG.SetRight(0);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Acts only when a per-player icon exists. The team overload leaves modularIcon null, so
        /// for team panels it shows no KO face and plays no killed sequence.
        /// </summary>
        public void SetKoFace()
        {
            if (modularIcon != null)
            {
                modularIcon.ChangeFace(koIcon);
                modularIcon.PlayOnKillSequence();
                PlayOnGettingKilledSequence();
            }
        }

        bool hasIdol = false;
        Coroutine idolCoroutine;

        public Sprite idolCustomBackgroundImage;
        
        public AnimationSequencerController idolPickedUpSequence;
        public AnimationSequencerController idolDropedSequence;
        Tween idolFillGlow;
        Color idolFillOriginalColor;
        public Color idolSliderBGColor;
        public Color idolFillGlowColor;
        public AnimationSequencerController idolFillSequence;


        /// <summary>
        /// Yields once per frame and does nothing else. It runs until it is stopped or its
        /// GameObject is deactivated or destroyed.
        /// </summary>
        public IEnumerator IdolCoroutine()
        {
            while (true)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Turns the kick cross into a tinted check mark and sets the tip's localization term.
        /// </summary>
        public void ValidateKickTuto()
        {
            
            crossKick.sprite = checkMark;
            crossKick.color = checkMarkColor;
            if (originalScale == new Vector3(-1, 1, 1))
            {
                kickTip.SetTerm("kick_tip");
            }
            else
            {
                kickTip.SetTerm("kick_tip");
            }
        }

        /// <summary>
        /// Turns the roll cross into a tinted check mark and sets the tip's localization term.
        /// </summary>
        public void ValidateRollTuto()
        {
            crossRoll.sprite = checkMark;
            crossRoll.color = checkMarkColor;
            if (originalScale == new Vector3(-1, 1, 1))
            {
                rollTip.SetTerm("roll_tip");
            }
            else
            {
                rollTip.SetTerm("roll_tip");
            }
        }

        /// <summary>
        /// Does nothing on panels whose modularIcon was never assigned, such as multi-icon team
        /// panels.
        /// </summary>
        public void SetSmilingFace()
        {
            if (modularIcon != null)
            {
                modularIcon.ChangeFace(smilingIcon);
            }
        }

        /// <summary>
        /// Creates the single icon and keeps it in modularIcon, so the face-change methods can
        /// reach it later.
        /// </summary>
        void AddPlayerIcons(PlayerSetupData player)
        {
            modularIcon = Instantiate(modularIconPrefab, IconHolder);
            modularIcon.ChangeBg(player.IconBg);
        }
        /// <summary>
        /// Creates one icon per team member. None of them is stored, so SetKoFace and
        /// SetSmilingFace cannot reach them.
        /// </summary>
        void AddPlayerIcons(List<IPlayerMatch> players)
        {
            foreach (var player in players)
            {
                ModularIcon newIcon = Instantiate(modularIconPrefab, IconHolder);

                newIcon.ChangeBg(player.SetupData.IconBg);
            }
        }

        /// <summary>
        /// Sets up a team panel. A team with one member takes that player's id so per-player events
        /// still reach it, while larger teams keep -1. An empty list throws at players[0]. Lives
        /// and the idol gauge are hidden, and the score text uses a brightened team color.
        /// </summary>
        public void Initialization(List<IPlayerMatch> players, TeamSetupData teamSetupData, bool mirror = false)
        {
            if (players.Count > 1)
            {
                playerId = -1;
            }
            else
            {
                playerId = players[0].PlayerId;
            }

            teamId = teamSetupData.teamId;
            
            BaseSetup(mirror);

            modifiersActive = 0;

            liveLeft = 0;

            AddPlayerIcons(players);

            // Unity's Color times a float scales all four channels, alpha included. For example, a
            // channel of 0.5 becomes 0.65.
            this.colorText = teamSetupData.color * 1.3f;
            scoreText.color = colorText;
            
            AnimationStepBase step = null;
            // Retargets the update-score sequence's Color step to the team text color, so a score
            // update tweens toward it. This assumes the step's first action is a graphic color
            // tween.
            onUpdateScoreSequencer.TryGetStepWithName("Color", out step);
            if (step != null)
            {
                if (step is DOTweenAnimationStep)
                {
                    var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                    ColorGraphicDOTween colorAction = (ColorGraphicDOTween) dOTweenAnimationStep.Actions[0];
                    colorAction.Color = colorText;
                }
            }
            
            backgroundModifier.color = teamSetupData.color;
            background.color = teamSetupData.color;

            IdolSlider.gameObject.SetActive(false);
            livesHolder.gameObject.SetActive(false);
            playerPanelBG.SetRight(0);
        }

        /// <summary>
        /// The guard keeps liveLeft from going negative. With 3 lives, the first call sets liveLeft
        /// to 2 and pops lives[2], the last icon. The count drops even when the lives holder is
        /// hidden, but the icon is animated only when the holder is active.
        /// </summary>
        public void DecreaseLive()
        {
            if (liveLeft >= 1)
            {
                liveLeft--;
                if (livesHolder.activeSelf)
                {
                    lives[liveLeft].PlayDepopAnim();
                }
            }
        }

        #region Modifiers

        /// <summary>
        /// Creates the icon through the prefab's PointPlayerPanel component and reads
        /// ModifierUIPlayer from the same object. The background is snapped to its old height, then
        /// tweened over 0.3 s to the new one. For the first modifier that goes from -16 to -80.
        /// </summary>
        public void AddModifier(ModifierData data)
        {
            var newModifier =
                Instantiate(SingletonMB<GameType>.Instance.gameGeneralData.modifiersPrefab.GetComponent<PointPlayerPanel>(),
                    modifierHolder.transform).GetComponent<ModifierUIPlayer>();
            newModifier.modifierData = data;
            newModifier.pointImage.sprite = data.modifierIcon;
            newModifier.pointImageTransparent.sprite = data.modifierIcon;
            
            newModifier.PlaySpawnAnim();
            var posStart = -(modifiersActive * 64) - 16;
            modifiersActive++;
            var posEnd = -(modifiersActive * 64) - 16;
            modifierBG.SetBottom(posStart);
            DOTween.To(() => modifierBG.offsetMin.y,
                x => { modifierBG.SetBottom(x); }, posEnd, 0.3f);

            modifiers.Add(newModifier);
        }

        /// <summary>
        /// Hides the matching icon without destroying it and shrinks the background by 64. For
        /// example, going from 2 icons to 1 tweens the bottom from -144 to -80. Nothing happens
        /// when no icon matches.
        /// </summary>
        public void RemoveModifier(ModifierData data)
        {
            var modifier = GetModifier(data);
            if (modifier != null)
            {
                modifier.gameObject.SetActive(false);
                modifiers.Remove(modifier);
                var posStart = -(modifiersActive * 64) - 16;
                modifiersActive--;
                var posEnd = -(modifiersActive * 64) - 16;
                modifierBG.SetBottom(posStart);
                DOTween.To(() => modifierBG.offsetMin.y,
                    x => { modifierBG.SetBottom(x); }, posEnd, 0.3f);
            }
        }

        /// <summary>
        /// Collects matching data first, because RemoveModifier removes entries from modifiers, and
        /// removing them inside the first loop would skip entries.
        /// </summary>
        public void RemoveModifierOnDeath()
        {
            List<ModifierData> removeList = new List<ModifierData>();
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].modifierData.loseModifierOnDeath)
                    removeList.Add(modifiers[i].modifierData);
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                RemoveModifier(removeList[i]);
            }
        }

        /// <summary>
        /// Writes the value as the icon image's fillAmount. Nothing happens when no icon matches.
        /// </summary>
        public void UpdateModifierFill(ModifierData data, float fill)
        {
            var modifier = GetModifier(data);
            if (modifier != null)
            {
                modifier.pointImage.fillAmount = fill;
            }
        }

        public void UpdateTextScore(int score)
        {
            scoreText.text = score.ToString();
            PlayOnUpdateScoreSequence();
        }

        /// <summary>
        /// Returns the first icon whose modifierData equals data by ==, or null when none matches.
        /// </summary>
        public ModifierUIPlayer GetModifier(ModifierData data)
        {
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].modifierData == data)
                {
                    return modifiers[i];
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Per-player events carry the player id as a boxed byte in Objects[0]. Unboxing with
        /// (byte) throws if another numeric type is boxed. Elimination, scoring and spawning carry
        /// a PlayerItemClient instead.
        /// </summary>
        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            switch (dralaLioEvent.EventType)
            {
                case DralaLioEventTypes.AddPlayer:
                    break;
                case DralaLioEventTypes.RemovePlayer:
                    break;
                case DralaLioEventTypes.StartMatch:
                    break;
                case DralaLioEventTypes.EndMatch:
                    break;
                case DralaLioEventTypes.PlayerStun:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        PlayOnGettingHitSequence();
                        break;
                    }

                    break;
                case DralaLioEventTypes.OnPlayerEliminated:
                    // If the jinx pulse is mid-play, it is stopped and scale and background are
                    // reset. Only then are a life, the face and the death-bound modifiers removed.
                    if ((dralaLioEvent.Objects[0] as PlayerItemClient).Id == playerId)
                    {
                        if (PulseJinxSequencer.IsPlaying)
                        {
                            StopPulseJinxSequencer();
                            transform.localScale = originalScale;
                            background.color = Color.white;
                        }
                        DecreaseLive();
                        SetKoFace();
                        RemoveModifierOnDeath();
                    }

                    break;
                case DralaLioEventTypes.Attack:
                    break;
                case DralaLioEventTypes.PlayerScored:

                    var playerItem = dralaLioEvent.Objects[0] as PlayerItemClient;
                    var player = playerItem.Player;
                    // Applies to the panel's own player or to any player on the same team id.
                    // Objects[1] must be a boxed int.
                    if (playerItem.Id == playerId || player.SetupData.teamSetupData.teamId == teamId)
                    {
                        ScoreToAdd = (int) dralaLioEvent.Objects[1];
                        // Each point adds 1/roundMaxScore to the gauge. With a maximum of 4 that
                        // is 0.25 per point, and the gauge is full after four points because the
                        // slider clamps at its maximum. The fill is also sent as an FMOD global
                        // parameter, and the camera shake grows with it: at half fill the
                        // amplitude is 0.33 of the kill amplitude.
                        if (IdolSlider.gameObject.activeSelf)
                        {
                            IdolSlider.value +=
                                (1f / SingletonMB<GameType>.Instance.gameModeData.roundMaxScore);
                            RuntimeManager.StudioSystem.setParameterByName("Idol Gauge Fill", IdolSlider.value);
                            // Silent once everybody has died.
                            if (!muteIdol)
                            {
                                SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.PlaySound(idolSound.Guid, true);
                            }
                            MMCameraShakeEvent.Trigger(SingletonMB<GameType>.Instance.gameGeneralData.shakeOnKillDuration,
                                SingletonMB<GameType>.Instance.gameGeneralData.shakeOnKillAmplitude * IdolSlider.value * 0.66f,
                                SingletonMB<GameType>.Instance.gameGeneralData.shakeOnKillFrequency);
                        }

                        // If the previous gain animation is still running, it is killed and
                        // AddScore runs without animation. ScoreToAdd already holds the new value
                        // read above, so that value is written straight away.
                        if (onGainPointSequencer != null && onGainPointSequencer.IsPlaying)
                        {
                            onGainPointSequencer.Kill();
                            scoreText.transform.parent.localScale = Vector3.one;
                            AddScore(false);
                        }

                        // Reset after the forced AddScore above, so the animation started below
                        // can apply this score.
                        alreadyAddedToUI = false;
                        // Queues unactivated indices below ScoreToAdd and stops at the first index
                        // at or above it. Example: with 4 points, point 0 already lit and
                        // ScoreToAdd 2, only index 1 is queued.
                        if (roundPoints != null && roundPoints.Count > 0)
                        {
                            for (int i = 0; i < roundPoints.Count; i++)
                            {
                                if (!roundPoints[i].activated && i < ScoreToAdd)
                                {
                                    RoundPointIndex.Add(i);
                                }
                                else if (i >= ScoreToAdd)
                                {
                                    break;
                                }
                            }
                        }

                        // Scale is reset before the gain sequence, because an interrupted hit or
                        // pulse animation may have left it changed.
                        transform.localScale = originalScale;
                        PlayOnGainedPointSequence();
                    }

                    break;
                case DralaLioEventTypes.DevicesInitializationOnClient:
                    break;
                case DralaLioEventTypes.OnPlayerSpawned:
                    var spawnedItem = dralaLioEvent.Objects[0] as PlayerItemClient;
                    var spawnedPlayer = spawnedItem.Player;
                    if (spawnedItem.Id == playerId || spawnedPlayer.SetupData.teamSetupData.teamId == teamId)
                    {
                        Reveal();
                    }

                    break;
                case DralaLioEventTypes.LoseCrown:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        onLoseCrownSequencer.Play();
                    }

                    break;
                case DralaLioEventTypes.GainCrown:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        onRevealCrownSequencer.Play();
                    }

                    break;
                // Used when the player is idle, to switch back to the smiling face after a KO
                // face.
                case DralaLioEventTypes.PlayerIsIdle:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        SetSmilingFace();
                    }

                    break;
                case DralaLioEventTypes.TutoKickValidated:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        ValidateKickTuto();
                        hideKickSequence.Play();
                    }

                    break;
                case DralaLioEventTypes.TutoRollValidated:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        ValidateRollTuto();
                        hideRollSequence.Play();
                    }

                    break;
                case DralaLioEventTypes.PlayerGettingHitCompassItem:
                    break;
                // Kill with false stops the glow loop without jumping to its end. The saved gauge
                // colors are restored, and a still-running pickup animation is cancelled so it
                // does not overlap the drop animation.
                case DralaLioEventTypes.OnIdolDroped:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        hasIdol = false;
                        DG.Tweening.TweenExtensions.Kill(idolFillGlow, false);
                        IdolSliderFill.color = idolFillOriginalColor;
                        IdolSliderBG.color = idolSliderBGColor;
                        if (idolPickedUpSequence.IsPlaying)
                        {
                            idolPickedUpSequence.Kill();
                        }
                        idolDropedSequence.Play();
                    }

                    break;
                case DralaLioEventTypes.OnIdolPickedUp:
                    if ((byte) dralaLioEvent.Objects[0] == playerId)
                    {
                        hasIdol = true;
                        // Brightens the gauge background and starts an endless yoyo tween (loops
                        // -1) toward the glow color, 0.6 s each way. OnIdolDroped kills that
                        // tween.
                        IdolSliderBG.color = idolSliderBGColor * 1.3f;
                        idolFillGlow = IdolSliderFill.DOColor(idolFillGlowColor, 0.6f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                        if (idolDropedSequence.IsPlaying)
                        {
                            idolDropedSequence.Kill();
                        }
                        idolPickedUpSequence.Play();
                    }
                    break;

                // The events from here on are not filtered by player, so every listening panel
                // reacts to them.
                case DralaLioEventTypes.PlayerGettingRevealedInTeam:
                    SetSmilingFace();

                    break;
                case DralaLioEventTypes.TutorialCompleted:
                    hideTutoQuests.Play();
                    break;
                case DralaLioEventTypes.TutorialRestart:
                    revealTutoQuests.Play();
                    break;
                    
                // Mutes the idol sound for every later score on this panel. The flag is not reset
                // anywhere in this class.
                case DralaLioEventTypes.EverybodyDied:
                    muteIdol = true;
                    break;
            }
        }

        #region ScoreAnimation

        /// <summary>
        /// Applies the stored score once. Panels with round points light every queued index not yet
        /// activated. Other panels write ScoreToAdd as text, either through UpdateTextScore with
        /// its animation or directly with the saved text color. Every call that gets past the guard
        /// sets alreadyAddedToUI.
        /// </summary>
        public void AddScore(bool animate, bool roundPoint = false)
        {
            if (alreadyAddedToUI)
            {
                return;
            }

            // Operator precedence makes this (has round points) || roundPoint. So roundPoint true
            // enters the branch even when the list is empty, and the wrapper below guards that
            // case.
            if (roundPoints != null && roundPoints.Count > 0 || roundPoint)
            {
                for (int i = 0; i < RoundPointIndex.Count; i++)
                {
                    if (!roundPoints[RoundPointIndex[i]].activated)
                    {
                        roundPoints[RoundPointIndex[i]].PlayOnGainedPoint();
                    }
                }

                // In round-point mode the flag is set here and the method returns early. The check
                // at the end therefore only runs for ordinary calls.
                if (roundPoint)
                {
                    alreadyAddedToUI = true;
                    return;
                }

            }
            else
            {
                // Resets the text holder's scale, which an interrupted gain animation may have
                // left enlarged.
                scoreText.transform.parent.localScale = Vector3.one;
                if (animate)
                {
                    UpdateTextScore(ScoreToAdd);
                }
                else
                {
                    scoreText.color = colorText;
                    scoreText.text = ScoreToAdd.ToString();
                }
            }

            if (!roundPoint)
            {
                alreadyAddedToUI = true;
            }
        }

        public void AddScoreWithAnimation()
        {
            AddScore(true);
        }

        /// <summary>
        /// Does nothing on panels without round points.
        /// </summary>
        public void AddScoreWithAnimationRoundPoint()
        {
            if (roundPoints != null && roundPoints.Count > 0)
            {
                AddScore(true, true);
            }
        }

        #endregion

        /// <summary>
        /// Modifier events carry the ModifierData in Objects[0] and the player id as a boxed byte
        /// in Objects[1]. A jinx curse starts the countdown-synced pulse, and removing it stops the
        /// pulse and restores scale and background.
        /// </summary>
        public void OnMMEvent(DralaLioModifierEvent dralaLioEvent)
        {
            switch (dralaLioEvent.ModifierEventType)
            {
                case DralaLioModifierEventTypes.ModifierAdded:
                    var addedModifier = (ModifierData) dralaLioEvent.Objects[0];
                    if ((byte) dralaLioEvent.Objects[1] == playerId)
                    {
                        AddModifier(addedModifier);
                        if (addedModifier.Type == ModifierDataType.JinxCurseItemContraint)
                        {
                            StartPulseJinxSequencer();
                        }
                    }

                    break;
                case DralaLioModifierEventTypes.ModifierRemoved:
                    var removedModifier = (ModifierData) dralaLioEvent.Objects[0];
                    if ((byte) dralaLioEvent.Objects[1] == playerId)
                    {
                        RemoveModifier(removedModifier);
                        if (removedModifier.Type == ModifierDataType.JinxCurseItemContraint)
                        {
                            StopPulseJinxSequencer();
                            transform.localScale = originalScale;
                            background.color = Color.white;
                        }
                    }

                    break;
            }
        }


        #region Fade

        /// <summary>
        /// Keeps the jinx pulse in step with the countdown. It waits for the fractional second,
        /// then plays. It then re-reads the time, sleeps until the next threshold and restarts
        /// itself. Example at 12.3 s left: delay 0.25, wait 0.3 (0.3 mod 0.5), play; then at about
        /// 12.0 s it waits 7 s and restarts near 5 s with delay 0. At 42.7 s it waits 0.7 s, and
        /// the step's delay keeps its current value.
        /// </summary>
        IEnumerator PulseCoroutine()
        {
            var timeLeft = SingletonMB<UICountDown>.Instance.GetCurrentDuration();
            var wholeSeconds = Mathf.FloorToInt(timeLeft);
            float tempo = timeLeft - wholeSeconds;
            
            AnimationStepBase step = null;

            PulseJinxSequencer.TryGetStepWithName("Delay", out step);
            if (step != null)
            {
                if(step is DOTweenAnimationStep)
                {
                    var dOTweenAnimationStep = (DOTweenAnimationStep) step;
                    GameObjectAnimationStep animationStep = dOTweenAnimationStep;

                    // The step's Duration set here stays on the sequencer for later plays. Below 5
                    // s it is 0, below 15 s it is 0.25 and below 30 s it is 0.75.
                    if (timeLeft < 5)
                    {
                        animationStep.Duration = 0;
                        tempo %= 0.25f;
                    }
                    else if (timeLeft < 15)
                    {
                        animationStep.Duration = 0.25f;
                        tempo %= 0.50f;
                    }
                    else if (timeLeft < 30)
                    {
                        animationStep.Duration = 0.75f;
                    }
                }
            }
            yield return new WaitForSeconds(tempo);
            PulseJinxSequencer.Play();
            
            timeLeft = SingletonMB<UICountDown>.Instance.GetCurrentDuration();

            
            // Sleeps until the next tier boundary (15 s or 5 s). At or below 5 s, tempo keeps its
            // value from above, so the pulse restarts after that short wait.
            if (timeLeft > 15)
            {
                tempo = Mathf.Abs(15 - timeLeft);
            }
            else if(timeLeft > 5)
            {
                tempo = Mathf.Abs(5 - timeLeft);
            }

            yield return new WaitForSeconds(tempo);
            StartPulseJinxSequencer();
        }

        /// <summary>
        /// Stops any existing pulse loop before starting a new one, so each panel runs at most one
        /// PulseCoroutine.
        /// </summary>
        public void StartPulseJinxSequencer()
        {
            if (pulseCoroutine != null)
            {
                StopCoroutine(pulseCoroutine);
            }
            pulseCoroutine = StartCoroutine(PulseCoroutine());
        }

        /// <summary>
        /// Clears the handle and kills the sequence. The callers shown then restore scale and
        /// background color themselves.
        /// </summary>
        public void StopPulseJinxSequencer()
        {
            if (pulseCoroutine != null)
            {
                StopCoroutine(pulseCoroutine);
                pulseCoroutine = null;
            }
            PulseJinxSequencer.Kill();
        }
        
        public void PlayOnGettingHitSequence()
        {
            // Resets rotation first, so the hit animation starts from upright even if an earlier
            // hit was interrupted.
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            onGettingHitSequencer.Play();
        }

        public void PlayOnGettingKilledSequence()
        {
            onGettingKilledSequencer.Play();
        }
        
        public void PlayOnGainedPointSequence()
        {
            onGainPointSequencer.Play();
        }
        public void PlayOnUpdateScoreSequence()
        {
            onUpdateScoreSequencer.Play();
        }
        #endregion

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps inactive panels from reacting to
        /// game events.
        /// </summary>
        protected virtual void OnEnable()
        {
            this.MMEventStartListening<DralaLioClientEvent>();
            this.MMEventStartListening<DralaLioModifierEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<DralaLioClientEvent>();
            this.MMEventStopListening<DralaLioModifierEvent>();
        }
    }
}
