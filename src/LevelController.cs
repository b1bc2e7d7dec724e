/*
 * Builds and bends the level road when the scene wakes. Awake picks the weather data for the
 * current weather type and sets the global light flags. It then lays the tiles out along z by
 * following each tile's next-tile index, which also fixes levelLength. Finally it bends every
 * child mesh and moves every reflection probe sideways and up along the X and Y road curves. The
 * curves are sampled at z divided by levelLength, so tile layout must finish before any bending,
 * and other code can use getPosX and getPosY to follow the same road.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour 
{
	public WeatherData[] weatherDatas;

	public float levelLength;

	public AnimationCurve shakingCurve;

	public AnimationCurve roadCurveX;
	public AnimationCurve roadCurveY;

	[System.NonSerialized]
	public WeatherData currentWeatherData;

	private static LevelController _instance;
    public static LevelController instance
    {
        get
        {
            // Found lazily by a scene search; Awake then sets it directly.
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelController>();
            }
            return _instance;
        }
    }

	void Awake()
    {
        _instance = this;

    	currentWeatherData = getWeatherForType(ApplicationController.currentWeatherType);
    	// Both flags are 1 for any weather type other than the enum's default value, and 0 for the
    	// default.
    	Shader.SetGlobalFloat("_Lights", ApplicationController.currentWeatherType != default(WeatherType) ? 1 : 0);
		Shader.SetGlobalFloat("_TrafficLights", ApplicationController.currentWeatherType != default(WeatherType) ? 1 : 0);
	
		// Locomotives are unparented before the mesh pass below, so their meshes are not bent and
		// they stay out of the level hierarchy.
		foreach (LocomotiveController loc in transform.GetComponentsInChildren(typeof(LocomotiveController), true))
		{
			loc.transform.SetParent(null);
		}
		
		// Must run before the bending loop, because it sets the levelLength that curveMesh divides
		// by.
		prepareTiles();
		
    	foreach (MeshFilter mf in GetComponentsInChildren<MeshFilter>())
		{
			curveMesh(mf);
		}
		foreach (ReflectionProbe rp in GetComponentsInChildren<ReflectionProbe>())
		{
			Transform t = rp.transform;

			float z = t.position.z;
			// Probes are placed on the curve 1.5 units above the road so reflections follow the
			// bent road.
			t.position = new Vector3(roadCurveX.Evaluate(z / levelLength), roadCurveY.Evaluate(z / levelLength) + 1.5f, z);
		}
		
		gameObject.isStatic = true;
    }

	void Start () 
	{
    }

    IEnumerator changeFogDensityCoroutine()
    {
    	// The target is the weather's base density plus up to 0.05. The rate is per second, so a
    	// changingSpeed of 0.001 moves density by 0.001 each second.
    	float newDensity = currentWeatherData.fogDensity + Random.Range(0, 0.05f);
    	float changingSpeed = Random.Range(0.0001f, 0.005f);

    	while(Mathf.Abs(RenderSettings.fogDensity - newDensity) > 0.0001f)
    	{
    		RenderSettings.fogDensity = Mathf.MoveTowards(RenderSettings.fogDensity, newDensity, Time.deltaTime * changingSpeed);

    		yield return new WaitForEndOfFrame();
    	}

    	Invoke("changeFogDensity", Random.Range(3f, 10f));
    }

	void prepareTiles () 
	{
		//Get all level tiles
		LevelTile[] tiles = getTiles();

		bool loop = false;
		
		int toNext = 0;

		float dist = 0;

		//Add last tile to start
		GameObject go = GameObject.Instantiate(tiles[0].gameObject);
		go.isStatic = true;
		go.name = tiles[0].name;		
		go.transform.SetParent(transform, true);
		go.transform.position = new Vector3(0, 0, -tiles[0].tileLength);
		go.transform.localScale = Vector3.one;

		// nextTileType is used as an index into the tiles array, so the chain must lead back to
		// index 0. Example: tile 0 (length 10, repeat 1, next 1) and tile 1 (length 20, repeat 0,
		// next 0). Tile 0 goes to z 0 and its copy to 10. Tile 1 goes to 20, dist becomes 40, and
		// levelLength is set to 40. Tile 0 is then appended once more at 40, and the loop stops.
		while (true)
		{
			LevelTile tile = tiles[toNext];

			// On the second visit to tile 0 the original is not moved. Only 1 to 10 copies are
			// added past levelLength, so the road continues after the point where the curves wrap.
			if (toNext == 0 && loop)
			{
				tile.repeat = Mathf.Clamp(tile.repeat, 1, 10);
			}
			else
			{
				tile.transform.position = new Vector3(0, 0, dist);
				dist += tile.tileLength;
			}

			for (int j = 0; j < tile.repeat; j++) 
			{
				GameObject newtile = GameObject.Instantiate(tile.gameObject);
				newtile.isStatic = true;
				newtile.name = tile.name;		
				newtile.transform.SetParent(transform, true);
				newtile.transform.position = new Vector3(0, 0, dist);
				newtile.transform.localScale = Vector3.one;
		
				dist += tile.tileLength;
			}

			//Get next tile
			toNext = tile.nextTileType;

			if (loop)
			{
				break;
			}

			if (toNext == 0)
			{
				loop = true;
				// Measured before the trailing copies of tile 0, so levelLength covers exactly one
				// pass of the chain.
				levelLength = dist;
			}
		}
    }

    void curveMesh (MeshFilter meshFilter)
	{
		// Unity's MeshFilter.mesh returns an instance for this filter, so the edit does not change
		// the shared asset.
		Mesh mesh = meshFilter.mesh;

		Vector3[] vertices = mesh.vertices;
		Vector3[] newVertices = new Vector3[vertices.Length];

		for (int i = 0; i < newVertices.Length; i++) 
		{
			// World z is taken as local vertex z plus the object's z, so any rotation or scale
			// along z is ignored.
			float z = vertices[i].z + meshFilter.transform.position.z;

			Vector3 shift = new Vector3(roadCurveX.Evaluate(z / levelLength), roadCurveY.Evaluate(z / levelLength), 0);
			
			Vector3 v = vertices[i] + shift;

			newVertices[i] = v; 
		}

		mesh.vertices = newVertices;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		Transform t = meshFilter.transform;
		MeshCollider meshCollider = t.GetComponent<MeshCollider>();
		
		if (meshCollider != null)
		{
			// The collider gets the bent mesh so physics matches what is drawn.
			meshCollider.sharedMesh = mesh;
		}
	}

	public float getPosX(float posZ)	
	{
		// Uses the same z / levelLength mapping as the mesh bending, so a returned x lies on the
		// drawn road.
		return roadCurveX.Evaluate(posZ / levelLength);
	}

	public float getPosY(float posZ)	
	{
		return roadCurveY.Evaluate(posZ / levelLength);
	}

	/// <summary>
	/// Returned in hierarchy order, and prepareTiles uses that order to resolve nextTileType
	/// indices.
	/// </summary>
	public LevelTile[] getTiles()
	{
		return GetComponentsInChildren<LevelTile>();
	}

	public WeatherData getWeatherForType(WeatherType type)
	{
		foreach (WeatherData data in weatherDatas)
		{
			if (data.weatherType == type)
			{
				return data;
			}
		}
		// If no entry matches, the first entry is used, so weatherDatas must not be empty.
		return weatherDatas[0];
	}

	void setQuality(int level)
	{
		
	}

	public void hideSkyLight()
	{
		currentWeatherData.isLightsOpen = false;
		currentWeatherData.skyLight.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		// Paired with the removal in OnDisable, so the static event holds no handler for a
		// disabled controller.
		DataController.qualityChanged += setQuality;
	}

	void OnDisable()
	{
		DataController.qualityChanged -= setQuality;
	}
}
