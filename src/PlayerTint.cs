/*
 * Tints this renderer's material between two colors by a Player float property named by an
 * inspector enum. The property is found once by reflection and read each frame.
 */
using UnityEngine;
using System.Reflection;


public class PlayerTint : MonoBehaviour
{
    public Player player;
    public Player.PlayerProperty input;
    public Color from = Color.gray;
    public Color to = Color.gray;

    private PropertyInfo prop;
    private Material mat;

	void Awake ()
	{
        var propertyName = input.ToString ();
        
        prop = typeof(Player).GetProperty(propertyName);

        mat = GetComponent<Renderer> ().material;
	}
	
	void Update()
    {
        var p = prop.GetValue(player, null);

        // The boxed value must be a float to unbox; Lerp clamps its magnitude to 0 to 1, so -0.5
        // and 0.5 both give the midpoint color.
        var f = Mathf.Abs((float)p);

        Color useColor;
        useColor = new Color();
        useColor.r = Mathf.Lerp(from.r, to.r, f);
        useColor.g = Mathf.Lerp(from.g, to.g, f);
        useColor.b = Mathf.Lerp(from.b, to.b, f);
        useColor.a = Mathf.Lerp(from.a, to.a, f);
        mat.color = useColor;
        mat.SetColor("_TintColor", useColor);
    }
}
