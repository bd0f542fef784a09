using UnityEngine;

public class SpiderToWeb : MonoBehaviour 
{
	public Cloth cloth;
	
	void Start ()
	{
		if (null == cloth)
		{
			enabled = false;
			return;
		}
		
		// Follows the vertex a quarter of the way into the cloth vertex array every frame; an
		// empty array throws.
		int ind = (int)(cloth.vertices.Length/4);
		Vector3 vert = cloth.vertices[ind];
		transform.position = vert;
	}
	
	void Update ()
	{
		int ind = (int)(cloth.vertices.Length/4);
		Vector3 vert = cloth.vertices[ind];
		transform.position = vert;
	}
}
