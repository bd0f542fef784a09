/*
 * Keeps this object on the cloth vertex at a quarter of the vertex count, for example index 50 of
 * 200.
 */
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
		
		int ind = cloth.vertices.Length/4;
		transform.position = cloth.vertices[ind];
	}
	
	void Update ()
	{
		int ind = cloth.vertices.Length/4;
		transform.position = cloth.vertices[ind];
	}
}
