// Stand-in for the Unity engine's physics, rendering, audio and particle components. Rigidbody
// integrates forces, torques and gravity at each fixed step (no collision detection: contacts come
// from the host as messages); everything else plainly holds the values the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rigidbody holds Force and Acceleration inputs in private sums that Step adds to the
    /// velocities and then clears before moving the transform, while Impulse and VelocityChange
    /// change velocity at once. The other components mostly keep values for scripts to read back.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        public Vector3 centerOfMass, inertiaTensor = Vector3.one;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public float maxDepenetrationVelocity = 10f, sleepThreshold = 0.005f;
        public int solverIterations = 6;
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        private Vector3 force, torque;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode) { Apply(ref velocity, ref force, f, mode); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddTorque(Vector3 t, ForceMode mode) { Apply(ref angularVelocity, ref torque, t, mode); }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        // Force and Acceleration act over the next fixed step; Impulse and VelocityChange at once.
        private void Apply(ref Vector3 speed, ref Vector3 pending, Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: pending += f / m; break;
                case ForceMode.Acceleration: pending += f; break;
                case ForceMode.Impulse: speed += f / m; break;
                default: speed += f; break;
            }
        }

        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { }
        /// <summary>
        /// A body counts as sleeping only when both velocities are exactly zero, and sleepThreshold
        /// is never read; Unity sleeps a body once its energy stays below that threshold.
        /// </summary>
        public bool IsSleeping() { return velocity == Vector3.zero && angularVelocity == Vector3.zero; }
        /// <summary>
        /// Moves the transform at once, whereas Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }

        internal void Step(float dt)
        {
            if (isKinematic) { force = torque = Vector3.zero; return; }
            velocity += force * dt;
            if (useGravity) velocity += Physics.gravity * dt;
            // Torque is added as angular acceleration without the inertia tensor, unlike Unity,
            // which scales it by inertiaTensor.
            angularVelocity += torque * dt;
            force = torque = Vector3.zero;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            // Only freezeRotation is honoured and constraints is never read, unlike Unity, which
            // freezes the axes chosen there.
            if (freezeRotation) angularVelocity = Vector3.zero;
            transform.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
        }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial material;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider { public Vector3 size = Vector3.one; }
    public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    /// <summary>A contact the host reports: the other body's collider and how it hit.</summary>
    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>
        /// Always false, unlike Unity, which tests the ray against the scene's colliders.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) { return false; }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
    }

    // ---- rendering ----

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, whereas Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;

        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only the shader, colour, main texture and name, so texture offset, scale and set
        /// properties start empty, unlike Unity, which copies every property.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }

        public void SetColor(string property, Color value) { if (property == "_Color") color = value; properties[property] = value; }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public void SetVector(string property, Vector4 value) { properties[property] = value; }
        public float GetFloat(string property) { return properties.TryGetValue(property, out object v) ? (float)v : 0f; }
        public void SetTextureOffset(string property, Vector2 value) { if (property == "_MainTex") mainTextureOffset = value; properties[property + "_ST"] = value; }
        public void SetTextureScale(string property, Vector2 value) { if (property == "_MainTex") mainTextureScale = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material shared;
        private bool instanced;

        /// <summary>Reading material gives this renderer its own copy, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (shared != null && !instanced) { shared = new Material(shared); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
        public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
        public Material[] materials { get { return material == null ? new Material[0] : new[] { material }; } }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];

        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            // Every normal points along Vector3.back whatever the triangles are, unlike Unity,
            // which derives normals from the faces.
            for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back;
        }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        private Mesh shared;
        public Mesh sharedMesh { get { return shared; } set { shared = value; } }
        /// <summary>
        /// Returns the shared mesh itself, whereas Unity gives the filter its own copy of the
        /// shared mesh on first read.
        /// </summary>
        public Mesh mesh { get { if (shared == null) shared = new Mesh(); return shared; } set { shared = value; } }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public float orthographicSize = 5f, fieldOfView = 60f, depth;
        public bool orthographic;
        public Rect rect = new Rect(0, 0, 1, 1);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // A plain projection: orthographic around the camera, or a pinhole at the camera for perspective.
        private float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z), w = h * Screen.width / Screen.height;
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum ShadowProjection { CloseFit, StableFit }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    public static class QualitySettings
    {
        private static int level = 3;
        public static int vSyncCount, particleRaycastBudget = 256, maximumLODLevel, maxQueuedFrames = 2, antiAliasing, pixelLightCount = 4, masterTextureLimit, shadowCascades = 1;
        public static float lodBias = 1f, shadowDistance = 50f;
        public static AnisotropicFiltering anisotropicFiltering;
        public static bool softVegetation, realtimeReflectionProbes, billboardsFaceCameraPosition;
        public static ShadowProjection shadowProjection;
        public static BlendWeights blendWeights;
        public static int GetQualityLevel() { return level; }
    }

    /// <summary>A transform's matrix by its columns, held for Gizmos (editor drawing, which the stand-in never does).</summary>
    public struct Matrix4x4
    {
        private Vector4 column0, column1, column2, column3;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            this.column0 = column0; this.column1 = column1; this.column2 = column2; this.column3 = column3;
        }

        public Vector4 GetColumn(int index) { return index == 0 ? column0 : index == 1 ? column1 : index == 2 ? column2 : column3; }
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // ---- audio ----

    public class AudioClip : Object
    {
        public float length;

        /// <summary>A silent clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;
        private bool playing;
        private float startTime;

        /// <summary>Playing from Play until Stop, or until a clip that does not loop has run out.</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && Time.realtimeSinceStartup - startTime >= clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)) playing = false;
                return playing;
            }
        }

        /// <summary>
        /// Plays whenever a clip is set because there is no playOnAwake switch; Unity plays on
        /// awake only when playOnAwake is on.
        /// </summary>
        private void Awake() { if (clip != null) Play(); }

        public void Play() { playing = true; startTime = Time.realtimeSinceStartup; if (clip != null) Debug.Log("Audio: play " + clip.name); }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) Debug.Log("Audio: one shot " + oneShot.name); }
    }

    // ---- particles ----

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true, enableEmission = true;
        public float startSize = 1f, startLifetime = 5f, emissionRate = 10f, startRotation;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        private bool playing;
        private int count;

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startSize { get { return system.startSize; } set { system.startSize = value.constant; } }
            public MinMaxCurve startLifetime { get { return system.startLifetime; } set { system.startLifetime = value.constant; } }
            public MinMaxGradient startColor { get { return system.startColor; } }
            public MinMaxCurve startRotation { get { return system.startRotation; } set { system.startRotation = value.constant; } }
            public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.enableEmission; } set { system.enableEmission = value; } }
            public MinMaxCurve rateOverTime { get { return system.emissionRate; } set { system.emissionRate = value.constant; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float value) { constant = value; }
            public static implicit operator MinMaxCurve(float value) { return new MinMaxCurve(value); }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position;
            public Color startColor;
            public float startSize;
        }

        private Particle[] particles = new Particle[0];

        public void SetParticles(Particle[] source, int size) { particles = (Particle[])source.Clone(); count = size; }
        public int GetParticles(Particle[] target) { Array.Copy(particles, target, Math.Min(count, target.Length)); return Math.Min(count, target.Length); }

        public MainModule main { get { return new MainModule { system = this }; } }
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
        public bool isPlaying { get { return playing; } }

        private void Awake() { if (playOnAwake) playing = true; }
        public void Play(bool withChildren) { playing = true; }
        /// <summary>
        /// Only raises the count, capped at maxParticles, and no particle ever ages, so the count
        /// never falls, unlike Unity, where particles die when their lifetime ends.
        /// </summary>
        public void Emit(int n) { count = Math.Min(maxParticles, count + n); }
        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) { Emit(1); }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleEmitter : Component
    {
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public Vector3 localVelocity, rndVelocity;
    }

    public class ParticleAnimator : Component
    {
        public float damping = 1f;
    }

    public class ParticleRenderer : Renderer { }
}
