/*
 * Spreads the children evenly on a circle of the given radius, clockwise from +x; runs in edit
 * mode too, and setting repositionNow reapplies it. With 4 children they sit at (r,0), (0,-r),
 * (-r,0) and (0,r).
 */
using UnityEngine;

[ExecuteInEditMode]
public class RepositionClockwise : MonoBehaviour
{
	public bool repositionNow = false;
	public float radius = 200f;

	void Start ()
	{
		repositionNow = true;
	}
	
	void Update ()
	{
		if (repositionNow)
		{
			Reposition();
			repositionNow = false;
		}
	}
	
	void Reposition()
	{
		int children = this.transform.childCount;
		
		if(children != 0)
		{
			float delta = (2 * Mathf.PI)/children;
			
			for(int i =0; i< children; i++)
			{
				float theta =(delta * i);
				Vector3 position = new Vector3(Mathf.Cos(theta)*radius, -Mathf.Sin(theta)*radius, 0);
				this.transform.GetChild(i).localPosition = position;
			}
		}
	}
}
