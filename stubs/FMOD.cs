// Stand-in for the FMOD audio middleware as the scripts call it (FMOD core result codes, the FMOD Studio
// bus/system handles and the FMOD for Unity integration: RuntimeManager, StudioEventEmitter).
// A plain stand-in of an audio device: no sound is made. Buses keep volume and pause state, emitters keep
// which event plays since when (in game time), its parameters and timeline position.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }
}

namespace FMOD.Studio
{
    public struct Bus
    {
        class State { public float volume = 1f; public bool paused; }

        static readonly Dictionary<string, State> table = new Dictionary<string, State>();
        static Bus() { Host.OnReset(() => table.Clear()); }

        internal Bus(string path) { Path = path; }

        // Host-side: the bus path this handle refers to (null for an invalid handle).
        public string Path { get; }

        State Get()
        {
            if (Path == null) return null;
            if (!table.TryGetValue(Path, out State s)) table[Path] = s = new State();
            return s;
        }

        public bool isValid() { return Path != null; }

        public RESULT getVolume(out float volume)
        {
            State s = Get();
            volume = s?.volume ?? 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            State s = Get();
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.volume = volume;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            State s = Get();
            paused = s != null && s.paused;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            State s = Get();
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.paused = paused;
            return RESULT.OK;
        }
    }

    public struct System
    {
        public RESULT getBus(string path, out Bus bus)
        {
            if (path != null && path.StartsWith("bus:/", global::System.StringComparison.Ordinal)) {
                bus = new Bus(path);
                return RESULT.OK;
            }
            bus = default(Bus);
            return RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem { get { return default(FMOD.Studio.System); } }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        // Host-side: how long a played event lasts in game seconds, unless the emitter's Length is set (>= 0).
        public static float DefaultEventLength = 2f;
        // Host-side: lengths of named events (a project's tracks), used when the emitter's Length is not set.
        public static readonly Dictionary<string, float> EventLengths = new Dictionary<string, float>();
        static StudioEventEmitter() { Host.OnReset(() => { DefaultEventLength = 2f; EventLengths.Clear(); }); }

        public string Event = "";
        public float Length = -1f;

        string lookedUp;
        bool playing;
        float startTime;
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        // Host-side: the event of the last Play (null before any).
        public string PlayingEvent { get; private set; }

        public void Lookup() { lookedUp = Event; }

        public void Play()
        {
            if (lookedUp == null) Lookup();
            PlayingEvent = lookedUp;
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        public bool IsPlaying()
        {
            return playing && Time.time - startTime < (Length >= 0f ? Length
                : PlayingEvent != null && EventLengths.TryGetValue(PlayingEvent, out float length) ? length : DefaultEventLength);
        }

        public void SetParameter(string name, float value, bool ignoreSeekSpeed = false) { parameters[name] = value; }

        // Host-side: the last value set for a parameter (0 if never set).
        public float GetParameter(string name)
        {
            return parameters.TryGetValue(name, out float v) ? v : 0f;
        }

        public void SetTimelinePosition(int milliseconds)
        {
            if (playing) startTime = Time.time - milliseconds / 1000f;
        }
    }
}
