/*
 * Tints rain particles and water by the map buff count, capped at 7.
 */
using UnityEngine;

public class EnvironmentControl : MonoBehaviour
{
	public ParticleSystem _rain;
	public Renderer _water_renderer;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void RefreshEnvironment(int mapbuff_count)
	{
		mapbuff_count = Mathf.Min(7, mapbuff_count);
		if(mapbuff_count == 0)
		{
			_rain.startColor = new Color(90f/255, 100f/255, 135f/255);
		}
		else
		{
			_rain.startColor = new Color((100 + mapbuff_count * 20) / 255f, 0, 40f/255);
		}
		 
		// Green and blue drop 0.12 per buff, so 7 leaves 0.16, turning the water red.
		_water_renderer.material.color = new Color(1, 1 - 0.12f * mapbuff_count, 1 - 0.12f * mapbuff_count);
	}
}
