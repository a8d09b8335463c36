// Unity stand-in: particle systems. Plain holders — modules keep what is set, nothing is simulated or drawn.
// Particles from Emit are kept until their start lifetime (scaled time) runs out,
// capped by main.maxParticles; emission-rate particles are not produced.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemShapeType { Cone = 4, Box = 5 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemTrailMode { PerParticle }
    /// <summary>
    /// TwoCurves is absent, so TwoConstants is 2 here but 3 in Unity, and casting a number between
    /// the two gives different modes.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant, Curve, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient }

    public class ParticleSystem : Component
    {
        // Modüller yapı (struct); hepsi bu ortak veri nesnelerine yazar, böylece
        // `var m = ps.main; m.startSize = 2;` kalıcı olur.
        internal sealed class AnaVeri
        {
            public bool loop = true, prewarm, playOnAwake = true;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
        }
        internal sealed class YayimVeri { public bool enabled = true; public MinMaxCurve rateOverTime = 10f; }
        internal sealed class SekilVeri { public bool enabled = true; public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone; public Vector3 scale = Vector3.one; }
        internal sealed class HizVeri { public bool enabled; public ParticleSystemSimulationSpace space; public MinMaxCurve x, y, z; }
        internal sealed class RenkVeri { public bool enabled; public MinMaxGradient color = Color.white; }
        internal sealed class BoyVeri { public bool enabled; public MinMaxCurve size = 1f; }
        internal sealed class DonusVeri { public bool enabled; public MinMaxCurve z; }
        internal sealed class SinirVeri { public bool enabled, multiplyDragByParticleSize = true, multiplyDragByParticleVelocity; public MinMaxCurve drag; }
        internal sealed class GurultuVeri { public bool enabled; public MinMaxCurve strength = 1f, scrollSpeed; public float frequency = .5f; }
        internal sealed class IzVeri
        {
            public bool enabled, inheritParticleColor = true, dieWithParticles = true, sizeAffectsWidth = true;
            public ParticleSystemTrailMode mode; public float ratio = 1f, minVertexDistance = .2f;
            public MinMaxCurve lifetime = 1f, widthOverTrail = 1f; public MinMaxGradient colorOverTrail = Color.white;
        }

        readonly AnaVeri ana = new AnaVeri();
        readonly YayimVeri yayim = new YayimVeri();
        readonly SekilVeri sekil = new SekilVeri();
        readonly HizVeri hiz = new HizVeri();
        readonly RenkVeri renk = new RenkVeri();
        readonly BoyVeri boy = new BoyVeri();
        readonly DonusVeri donus = new DonusVeri();
        readonly SinirVeri sinir = new SinirVeri();
        readonly GurultuVeri gurultu = new GurultuVeri();
        readonly IzVeri iz = new IzVeri();

        bool oynuyor;
        readonly List<float> olumler = new List<float>();   // yayılan parçacıkların bitiş zamanı (Time.time)

        public MainModule main => new MainModule(ana);
        public EmissionModule emission => new EmissionModule(yayim);
        public ShapeModule shape => new ShapeModule(sekil);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(hiz);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(renk);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(boy);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(donus);
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule(sinir);
        public NoiseModule noise => new NoiseModule(gurultu);
        public TrailModule trails => new TrailModule(iz);

        // AddComponent<ParticleSystem> çizicisini de ekler; playOnAwake ise hemen oynar.
        internal override void Eklendi()
        {
            if (GetComponent<ParticleSystemRenderer>() == null) gameObject.AddComponent<ParticleSystemRenderer>();
            oynuyor = ana.playOnAwake;
        }

        void Temizle() { float t = Time.time; olumler.RemoveAll(o => o <= t); }

        /// <summary>
        /// withChildren is ignored. In Unity, Play also plays the child particle systems when it is
        /// true.
        /// </summary>
        public void Play(bool withChildren = true) => oynuyor = true;

        /// <summary>
        /// withChildren is ignored here; in Unity it also stops the child particle systems.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            oynuyor = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) olumler.Clear();
        }

        /// <summary>
        /// Only startLifetime is read; position, velocity, colour, size and rotation are dropped.
        /// Each particle is kept only as an end time.
        /// </summary>
        public void Emit(EmitParams p, int count)
        {
            float omur = p.startLifetime;
            for (int i = 0; i < count; i++)
            {
                if (olumler.Count >= ana.maxParticles) { Temizle(); if (olumler.Count >= ana.maxParticles) return; }
                olumler.Add(Time.time + omur);
            }
        }

        /// <summary>
        /// These are plain fields, so a startLifetime left unset is 0 and Emit stores particles
        /// that count as expired at the current Time.time. Unity's EmitParams track which fields
        /// were set and take the unset ones from the system's modules.
        /// </summary>
        public struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
            public Color32 startColor;
            public float startSize;
            public float startLifetime;
            public float rotation;
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; constant = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float v) => new MinMaxCurve(v);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color;
            public Gradient gradient;

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; this.color = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
            public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient(g);
        }

        public struct MainModule
        {
            readonly AnaVeri v;
            internal MainModule(AnaVeri v) { this.v = v; }
            public bool loop { get => v.loop; set => v.loop = value; }
            public bool prewarm { get => v.prewarm; set => v.prewarm = value; }
            public bool playOnAwake { get => v.playOnAwake; set => v.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => v.startLifetime; set => v.startLifetime = value; }
            public MinMaxCurve startSpeed { get => v.startSpeed; set => v.startSpeed = value; }
            public MinMaxCurve startSize { get => v.startSize; set => v.startSize = value; }
            public MinMaxCurve gravityModifier { get => v.gravityModifier; set => v.gravityModifier = value; }
            public MinMaxGradient startColor { get => v.startColor; set => v.startColor = value; }
            public int maxParticles { get => v.maxParticles; set => v.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => v.simulationSpace; set => v.simulationSpace = value; }
        }

        public struct EmissionModule
        {
            readonly YayimVeri v;
            internal EmissionModule(YayimVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public MinMaxCurve rateOverTime { get => v.rateOverTime; set => v.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly SekilVeri v;
            internal ShapeModule(SekilVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public ParticleSystemShapeType shapeType { get => v.shapeType; set => v.shapeType = value; }
            public Vector3 scale { get => v.scale; set => v.scale = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly HizVeri v;
            internal VelocityOverLifetimeModule(HizVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public ParticleSystemSimulationSpace space { get => v.space; set => v.space = value; }
            public MinMaxCurve x { get => v.x; set => v.x = value; }
            public MinMaxCurve y { get => v.y; set => v.y = value; }
            public MinMaxCurve z { get => v.z; set => v.z = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly RenkVeri v;
            internal ColorOverLifetimeModule(RenkVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public MinMaxGradient color { get => v.color; set => v.color = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly BoyVeri v;
            internal SizeOverLifetimeModule(BoyVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public MinMaxCurve size { get => v.size; set => v.size = value; }
        }

        public struct RotationOverLifetimeModule
        {
            readonly DonusVeri v;
            internal RotationOverLifetimeModule(DonusVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public MinMaxCurve z { get => v.z; set => v.z = value; }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            readonly SinirVeri v;
            internal LimitVelocityOverLifetimeModule(SinirVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public MinMaxCurve drag { get => v.drag; set => v.drag = value; }
            public bool multiplyDragByParticleSize { get => v.multiplyDragByParticleSize; set => v.multiplyDragByParticleSize = value; }
            public bool multiplyDragByParticleVelocity { get => v.multiplyDragByParticleVelocity; set => v.multiplyDragByParticleVelocity = value; }
        }

        public struct NoiseModule
        {
            readonly GurultuVeri v;
            internal NoiseModule(GurultuVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public MinMaxCurve strength { get => v.strength; set => v.strength = value; }
            public float frequency { get => v.frequency; set => v.frequency = value; }
            public MinMaxCurve scrollSpeed { get => v.scrollSpeed; set => v.scrollSpeed = value; }
        }

        public struct TrailModule
        {
            readonly IzVeri v;
            internal TrailModule(IzVeri v) { this.v = v; }
            public bool enabled { get => v.enabled; set => v.enabled = value; }
            public ParticleSystemTrailMode mode { get => v.mode; set => v.mode = value; }
            public float ratio { get => v.ratio; set => v.ratio = value; }
            public MinMaxCurve lifetime { get => v.lifetime; set => v.lifetime = value; }
            public float minVertexDistance { get => v.minVertexDistance; set => v.minVertexDistance = value; }
            public bool inheritParticleColor { get => v.inheritParticleColor; set => v.inheritParticleColor = value; }
            public bool dieWithParticles { get => v.dieWithParticles; set => v.dieWithParticles = value; }
            public bool sizeAffectsWidth { get => v.sizeAffectsWidth; set => v.sizeAffectsWidth = value; }
            public MinMaxCurve widthOverTrail { get => v.widthOverTrail; set => v.widthOverTrail = value; }
            public MinMaxGradient colorOverTrail { get => v.colorOverTrail; set => v.colorOverTrail = value; }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = .5f;
        public Material trailMaterial { get; set; }
    }
}
