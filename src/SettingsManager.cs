/*
 * Applies frame-rate and graphics quality settings once at start and keeps itself alive across
 * scene loads. It can also draw an on-screen FPS counter plus debug and quality readouts.
 * Inspector fields choose the frame rate, vSync, anisotropic filtering and anti-aliasing, while
 * Start fixes the remaining quality settings. Update feeds the frame counter that OnGUI reads.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour {
    [SerializeField]
        bool drawFPS = true;
    [SerializeField]
        bool drawDebug = false;

    [SerializeField]
        bool drawQuality = false;

    [SerializeField]
        int targetFrameRate = 60;

    [SerializeField]
        bool useVsync = true;
    [SerializeField]
        AnisotropicFiltering anisotropicFiltering;

    /// <summary>
    /// The values are anti-aliasing sample counts, and Start casts the selected member straight to
    /// int for QualitySettings.antiAliasing.
    /// </summary>
    enum AntiAliasingLevel {Disabled = 0, SinglePass = 1, Multisample2 = 2, Multisample4 = 4, Multisample8 = 8}

    [SerializeField]
        AntiAliasingLevel antiAliasingLevel;

    /// <summary>
    /// FPS sampling state: the frames and seconds accumulated in the current window, the last
    /// computed rate, and the window length in seconds.
    /// </summary>
    private int m_frameCounter = 0;
    private float m_timeCounter = 0.0f;
    private float m_lastFramerate = 0.0f;
    private float m_refreshTime = 0.5f;

	void Start () {
        // If a TargetFramerate component is also in the scene, its Awake runs before this Start,
        // so the value set here is the one that remains.
        Application.targetFrameRate = targetFrameRate;

        //Config save values
        QualitySettings.anisotropicFiltering = anisotropicFiltering;
        QualitySettings.antiAliasing = (int) antiAliasingLevel;

        //Config hardcoded values
        QualitySettings.blendWeights = BlendWeights.OneBone;
        QualitySettings.billboardsFaceCameraPosition = false;
        QualitySettings.lodBias = 0f;
        QualitySettings.maximumLODLevel = 0;
        QualitySettings.maxQueuedFrames = 1;
        QualitySettings.particleRaycastBudget = 512;
        QualitySettings.pixelLightCount = 0;
        QualitySettings.realtimeReflectionProbes = false;
        QualitySettings.shadowCascades = 0;
        QualitySettings.shadowDistance = 0;
        QualitySettings.shadowProjection = ShadowProjection.CloseFit;
        QualitySettings.softVegetation = false;
        QualitySettings.vSyncCount = useVsync ? 1 : 0;
        QualitySettings.masterTextureLimit = 0;
    }
	
	void Awake () {
        // Passing the component keeps its whole GameObject across scene loads, so these settings
        // and the overlay persist.
        DontDestroyOnLoad(this);
	}
	
	void Update () {
        updateFPS();        
	}

    void OnGUI() {
        if (drawFPS) GUILayout.Label("FPS: " + m_lastFramerate);
        if (drawDebug)
            GUILayout.Label("__________________________________________\n" +
                    "Company Name:\t" + Application.companyName + "\n" +
                    "Product Name:\t" + Application.productName + "\n" + 
                    "Unity Version:\t" + Application.unityVersion + "\n" +
                    "Platform:\t\t" + Application.platform + "\n" + 
                    "Loaded Level:\t" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        if (drawQuality)
            GUILayout.Label("__________________________________________\n" +
                    "Quality Level:\t" + QualitySettings.GetQualityLevel() + "\n" +
                    "Anti Aliasing:\t" + QualitySettings.antiAliasing + "\n" + 
                    "Anisotropic Level:\t" + QualitySettings.anisotropicFiltering + "\n" +
                    "Level of Detail:\t" + QualitySettings.lodBias + "\n" +
                    "Maximum LOD:\t" + QualitySettings.maximumLODLevel + "\n" + 
                    "Max FrameBuffer:\t" + QualitySettings.maxQueuedFrames + "\n" +
                    "Raycast Budget:\t" + QualitySettings.particleRaycastBudget + "\n" +
                    "Vertical Sync:\t" + QualitySettings.vSyncCount);
    }

    /// <summary>
    /// Counts frames until at least 0.5 s has accumulated, then divides; for example 25 frames at
    /// 0.02 s each give about 50 FPS. The frame that computes the rate is neither counted nor
    /// timed, and the readout shows 0 until the first window closes.
    /// </summary>
    void updateFPS(){
        if(m_timeCounter < m_refreshTime)
        {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else
        {
            m_lastFramerate = m_frameCounter/m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
        }
    }
}
