using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Car photos for the car lists. The renderer is not rebuilt, so a photo is a blank texture; queued
/// photos are handed out one a frame.
/// </summary>
public class CarRenderController : MonoBehaviour
{
	private Queue<RenderQueue> queue = new Queue<RenderQueue>();

	private static CarRenderController _instance;

	public static CarRenderController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<CarRenderController>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
	}

	public Texture getCarTexture(CarData carData)
	{
		return new Texture2D(256, 128);
	}

	public void getCarTextureAsync(CarData carData, RawImage image)
	{
		queue.Enqueue(new RenderQueue { carData = carData, image = image });
	}

	private void Update()
	{
		if (queue.Count > 0)
		{
			RenderQueue job = queue.Dequeue();
			if (job.image != null)
			{
				job.image.texture = getCarTexture(job.carData);
			}
		}
	}
}
