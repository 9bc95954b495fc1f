// Stand-in for UnityEngine.ParticleSystem: play state and the emission module's rate (no particles are simulated).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing, emitting = true;
        MinMaxCurve rate = new MinMaxCurve(10f);

        public bool isPlaying => playing;
        /// <summary>
        /// Unity's Play also starts child particle systems by default; this stub only sets this
        /// system's own flag.
        /// </summary>
        public void Play() { if (gameObject.activeInHierarchy) playing = true; }
        public void Stop() => playing = false;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
            public MinMaxCurve rate { get => ps.rate; set => ps.rate = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
