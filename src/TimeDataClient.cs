using UnityEngine;

/// <summary>
/// The client clock in milliseconds: real time since Init, moved onto the server clock by Sync
/// and never going back. TimeStateDelay is how far behind the newest received state to render.
/// </summary>
public class TimeDataClient
{
    /// <summary>
    /// Rendering stays this far behind the expected newest state, so two states are usually at
    /// hand to blend between.
    /// </summary>
    private const long StateMarginMs = 2 * TimeData.TickRateMs;
    private const float MaxStateLagMs = 500f;
    private const float StateLagSmoothing = 0.0625f;

    private bool initialized;
    private double startRealtime;
    private long offsetMs;
    private uint lastTimeMs;

    private bool stateReceived;
    private uint lastStateTimeMs;
    private float stateLagMs;

    public uint TimeMs
    {
        get
        {
            if (!initialized)
            {
                return 0;
            }

            long time = RawTimeMs;
            // A sync that moves the clock back holds it still until real time catches up, so the
            // tick count derived from it never decreases.
            if (time > lastTimeMs)
            {
                lastTimeMs = (uint)time;
            }
            return lastTimeMs;
        }
    }

    private long RawTimeMs => (long)System.Math.Round((Time.realtimeSinceStartup - startRealtime) * 1000.0) + offsetMs;

    /// <summary>
    /// The newest state's time plus the usual state lag and margin, minus the clock: it shrinks as
    /// the clock runs, so the render time moves smoothly between the states received.
    /// </summary>
    public uint TimeStateDelay
    {
        get
        {
            if (!stateReceived)
            {
                return 0;
            }

            long delay = lastStateTimeMs + (long)stateLagMs + StateMarginMs - TimeMs;
            return delay > 0 ? (uint)delay : 0;
        }
    }

    public void Init()
    {
        initialized = true;
        startRealtime = Time.realtimeSinceStartup;
        offsetMs = 0;
        lastTimeMs = 0;
        stateReceived = false;
        lastStateTimeMs = 0;
        stateLagMs = 0;
    }

    /// <summary>
    /// tickId is the client tick at arrival and lastStateId the newest server tick received. The
    /// lag between them rises at once and falls back slowly.
    /// </summary>
    public void GameStateReceived(uint tickId, uint lastStateId)
    {
        lastStateTimeMs = lastStateId * TimeData.TickRateMs;

        float lag = Mathf.Clamp(((long)tickId - lastStateId) * (float)TimeData.TickRateMs, 0f, MaxStateLagMs);
        if (!stateReceived || lag > stateLagMs)
        {
            stateLagMs = lag;
        }
        else
        {
            stateLagMs += (lag - stateLagMs) * StateLagSmoothing;
        }
        stateReceived = true;
    }

    /// <summary>
    /// clientTime is this clock when the request left and serverTime the server clock when it
    /// answered; the server is taken to be half the round trip further on now.
    /// </summary>
    public void Sync(uint clientTime, uint serverTime)
    {
        if (!initialized)
        {
            Init();
        }

        uint now = TimeMs;
        long roundTrip = now > clientTime ? now - clientTime : 0;
        long serverNow = serverTime + roundTrip / 2;
        offsetMs += serverNow - RawTimeMs;
    }
}
