using UnityEngine;

/// <summary>
/// Steps through a grid sprite sheet by moving the UV offset of this renderer's own material
/// instance, one cell per frame interval.
/// </summary>
public class UVSpriteAnimation : MonoBehaviour {

	/// <summary>
	///  Play animation at this frame rate 
	/// </summary>
	public float frameRate = 30.0f;

	/// <summary>
	///  Number of sprites vertical in the texture
	/// </summary>
	public int numberOfSpritesVertical = 1;
	
	/// <summary>
	///  Number of sprites horizontal in the texture
	/// </summary>
	public int numberOfSpritesHorizontal = 1;

	private float elapsedTime = 0;
	//The current sprite size
	private Vector2 subSpriteSize = new Vector2(1,1);
	
	//Material
	private Material material;
	
	
	private Vector2 offset = new Vector2(0,0);

	//Index
	private int index = 0;
	
	
	
	// Use this for initialization
	void Start () 
	{
		material = GetComponent<Renderer>().material;
		// Integer division: a 256-pixel-wide texture with 4 columns gives 64-pixel cells, but 250
		// / 4 gives 62.
		subSpriteSize = new Vector2(material.mainTexture.width/numberOfSpritesHorizontal,material.mainTexture.height/numberOfSpritesVertical);
		Vector2 v = new Vector2(material.mainTexture.width,material.mainTexture.height);
		Vector2 s = new Vector2(subSpriteSize.x*numberOfSpritesHorizontal,subSpriteSize.y*numberOfSpritesVertical);
		Vector2 sc = new Vector2(v.x/s.x,v.y/s.y);
		// Each cell's share of UV space, e.g. 4 columns that fit exactly give an x scale of 0.25.
		Vector2 scale = new Vector2(sc.x/numberOfSpritesHorizontal,sc.y/numberOfSpritesVertical);
		
		material.SetTextureScale("_MainTex",scale);	
		
	}
	
	// Update is called once per frame
	void Update () 
	{
			
			elapsedTime += Time.deltaTime;
			
			if(elapsedTime > (1.0f/frameRate))
			{
				// Subtracting keeps the leftover time so the average rate holds. Only one cell
				// advances per Update, even after a long frame.
				elapsedTime = elapsedTime - (1.0f/frameRate);
				index++;
				int column = index % numberOfSpritesHorizontal;
				int row = numberOfSpritesVertical - (index/numberOfSpritesHorizontal) % numberOfSpritesVertical;
				offset = new Vector2((float)column/numberOfSpritesHorizontal, (float)(row)/numberOfSpritesVertical);
				material.SetTextureOffset ("_MainTex", offset);
			}
				
	}
	
	
}
