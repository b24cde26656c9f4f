/*
 * Draws a function as particles placed by hand: each frame it samples GraphFunction at Iterations
 * evenly spaced x values from MinX to MaxX and hands the positions to the ParticleSystem with
 * SetParticles. Reset turns off play-on-awake and emission so the system spawns nothing itself,
 * and colour and size come from its main module. Nothing is drawn until GraphFunction is assigned
 * or test installs the sine demo.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class GraphRenderer : MonoBehaviour {
    public delegate Vector3 FunctionDelegate(float x);
    public FunctionDelegate GraphFunction {get; set;}
    ParticleSystem.Particle[] particles;
    ParticleSystem sys;
    
    [SerializeField]
    int iterations = 10;
    public int Iterations {
        get { return iterations; }
        set {
            iterations = value;
            // The spacing in UpdateParticles divides by iterations - 1, so fewer than 2 samples
            // would divide by zero or go negative.
            if (iterations < 2) {
                // minimum is 2 so we can calculate spacing
                iterations = 2;
            }
        }
    }
    
    [SerializeField]
    float minX = 0;
    public float MinX {
        get { return minX; }
        set { minX = value; }
    }
    
    [SerializeField]
    float maxX = 1;
    public float MaxX {
        get { return maxX; }
        set { maxX = value; }
    }
    
    [SerializeField]
    bool test = false;
    
    void Reset() {
        var main = GetComponent<ParticleSystem>().main;
        main.playOnAwake = false;
        var emission = GetComponent<ParticleSystem>().emission;
        emission.enabled = false;
    }
    
    void Awake() {
        sys = GetComponent<ParticleSystem>();

        if (sys == null) {
            Debug.LogWarning("GraphRenderer missing ParticleSystem. Disabling.", this);
            enabled = false;
        }
        
        if (test) {
            GraphFunction = TestGraphFunction;
        }
        
        CreateParticles();
    }
    
    void Update() {
        UpdateParticles();
    }
    
    void OnDisable() {
        // Disable renderer so that graph does not render on scene
        sys.GetComponent<Renderer>().enabled = false;
    }
    
    void OnEnable() {
        sys.GetComponent<Renderer>().enabled = true;
    }
    
    void CreateParticles() {
        if (iterations < 2) {
            // minimum is 2 so we can calculate spacing
            Iterations = 2;
        }
        
        particles = new ParticleSystem.Particle[iterations];
        for (int i = 0; i < iterations; i++) {
            var main = GetComponent<ParticleSystem>().main;
            particles[i].startColor = main.startColor.color;
            particles[i].startSize = main.startSize.constant;
        }
    }
    
    void UpdateParticles() {
        if (GraphFunction != null) {
            // Rebuilds the buffer when Iterations has changed since it was sized.
            if (particles.Length != iterations) {
                CreateParticles();
            }
            
            // Example: MinX 0, MaxX 1 and 10 iterations give sep = 1/9, sampling x = 0, 0.111,
            // ..., 1 with both ends included.
            float sep = (maxX-minX) / (iterations-1);
            
            for (int i = 0; i < iterations; i++) {
                Vector3 p = GraphFunction(minX + i*sep);
                particles[i].position = p;
            }
            
            sys.SetParticles(particles, iterations);
        }
    }
    
    public Vector3 TestGraphFunction(float x) {
        // A sine wave with y from 0 to 1 and one period over x in [0, 1] that slides with level
        // time; at time 0, x = 0.25 gives y = 1.
        return new Vector3(x, 0.5f + 0.5f*Mathf.Sin(Mathf.PI*2*x + Time.timeSinceLevelLoad));
    }
}
