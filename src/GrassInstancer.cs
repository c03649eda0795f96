/*
 * Scatters grass over a zoneSize rectangle centred on this object and bakes every kept blade into
 * one combined mesh, and keeps a displacement mask so displacers can push the grass aside. Start
 * runs the steps in a fixed order: GeneratePositions builds the mesh and fetches the renderer,
 * GenerateDisplacementTexture then needs that renderer to bind its texture, and a coroutine keeps
 * sending displacer positions to the material. UpdateDisplacementTex writes the mask on the CPU,
 * turning pixels into world positions through realPosFromPixel.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

public class GrassInstancer : MonoBehaviour
{
	private const int Mesh16BitBufferVertexLimit = 65535;

	[SerializeField]
	private Mesh grassMesh;
	[SerializeField]
	private Material material;
	[SerializeField]
	private float grassDensity;
	[SerializeField]
	private Vector2 zoneSize;

	[SerializeField]
	private int totalCount;
	/// <summary>
	/// Per-blade world matrices, split into lists of at most 1023 entries.
	/// </summary>
	List<List<Matrix4x4>> batches = new List<List<Matrix4x4>>();

	[SerializeField]
	private List<CombineInstance> combineInstances;
	[SerializeField]
	private Mesh finalGrassMesh;

	[SerializeField]
	private Texture2D densityMap;
	[SerializeField]
	private float rand;

	[SerializeField]
	private Texture2D displacementTexture;
	[SerializeField]
	private int displacementTextureResolution;
	[SerializeField]
	private float radius = .5f;
	[SerializeField]
	private int displacementUpdatesPerSec = 15;
	[SerializeField]
	private float displacementFadeSpeed = 255;

	[SerializeField]
	private List<Transform> displacers;

	private float sqrRadius;

	[SerializeField]
	private Renderer _renderer;

	public void GeneratePositions()
	{
		// Grid counts come from area times density, e.g. a 10-unit side at density 2 gives 20 rows
		// of blades.
		int countZ = Mathf.FloorToInt(zoneSize.y * grassDensity);
		int countX = Mathf.FloorToInt(zoneSize.x * grassDensity);
		batches.Add(new List<Matrix4x4>());
		int currentBatchIndex = 0;
		long vertexCount = 0;
		combineInstances = new List<CombineInstance>();
		for (int zIndex = 0; zIndex < countZ; zIndex++)
		{
			for(int xIndex = 0; xIndex < countX; xIndex++)
			{
				//for each position
				float xRatio = (float)xIndex / countX;
				float zRatio = (float)zIndex / countZ;
				// With 20 columns over 10 units, xIndex 3 gives ratio 0.15 and x 1.5, which
				// becomes -3.5 after centring.
				float x = xRatio * zoneSize.x;
				float z = zRatio * zoneSize.y;
				//offseting
				x -= zoneSize.x / 2f;
				z -= zoneSize.y / 2f;
				//add randomness
				x += Random.Range(-rand,rand);
				z += Random.Range(-rand, rand);
				if(densityMap != null)
				{
					// The red channel, sampled at the blade's grid ratio, is the chance the blade
					// is kept: at red 0.3 the blade is dropped whenever the random draw is 0.3 or
					// more.
					float pixelColor = densityMap.GetPixelBilinear(xRatio , zRatio).r;
					float r = UnityEngine.Random.Range(0f, 1f);
					if(pixelColor <= r)
					{
						continue;
                    }
                }
				currentBatchIndex++;
				totalCount++;
				// The counter is incremented before this check, so starting a new list once it
				// passes 1022 keeps each list at 1023 matrices or fewer.
				if (currentBatchIndex > 1022)
				{
					batches.Add(new List<Matrix4x4>());
					currentBatchIndex = 0;
				}

				CombineInstance combine = new CombineInstance()
				{
					subMeshIndex = 0,
					mesh = grassMesh,
					transform = Matrix4x4.TRS(new Vector3(x, 0f, z), Quaternion.Euler(-90, 0, 0), Vector3.one)
				};
				vertexCount += combine.mesh.vertices.Length;
				combineInstances.Add(combine);

				batches[batches.Count - 1].Add(Matrix4x4.TRS(new Vector3(x, transform.position.y, z), Quaternion.Euler(-90, 0, 0), Vector3.one));

			}
		}
		finalGrassMesh = new Mesh() { name = "fullLawn" };
		// Past 65535 vertices, 16-bit indices cannot reach the extra vertices, so the combined
		// mesh switches to 32-bit indices.
		if(vertexCount > Mesh16BitBufferVertexLimit)
		{
			//because we need to update the index buffer size
			finalGrassMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		}
		Debug.Log(vertexCount);
		finalGrassMesh.CombineMeshes(combineInstances.ToArray());
		GetComponent<MeshFilter>().sharedMesh = finalGrassMesh;
		

		// The renderer fetched here is reused by GenerateDisplacementTexture and the displacer
		// coroutine, so this method must run first; reading .material gives this renderer its own
		// material instance.
		_renderer = GetComponent<Renderer>();

		_renderer.material.SetVector("_AreaSize", zoneSize);
	}

	private void Start()
	{
		sqrRadius = radius * radius;
		GeneratePositions();
		GenerateDisplacementTexture();
		StartCoroutine(UpdateDisplacementRoutine());
	}

	private void Update()
	{
	}

	private IEnumerator UpdateDisplacementRoutine()
	{
		// For example, 15 updates per second gives a wait of about 0.067 seconds.
		float timeBetween = 1f / displacementUpdatesPerSec;

		while (true)
		{
			Debug.Log("update Tex");


			// The positions are rebuilt on every pass so moved transforms are picked up; each is
			// sent with w set to 0.
			Vector4[] displacerPositions = new Vector4[displacers.Count];
			int i = 0;
			foreach(Transform displacer in displacers)
			{
				displacerPositions[i] = displacer.position;
				i++;
			}
			_renderer.material.SetVectorArray("GrassDisplacers",displacerPositions);
			
			yield return new WaitForSeconds(timeBetween);
		}
	}

	private void UpdateDisplacementTex(float dt)
	{
		if(displacementTexture == null)
		{
			return;
		}

		// Alpha8 stores one byte per pixel, so pixelIndex walks the raw data row by row in step
		// with x and y.
		NativeArray<byte> pixels = displacementTexture.GetRawTextureData<byte>();
		int pixelIndex = 0;
		for (int y = 0;y < displacementTexture.height; y++)
		{
			for(int x = 0; x < displacementTexture.width; x++)
			{
				if(pixelIndex >= pixels.Length)
				{
					//something went really wrong
					break;
                }

				//get world position from pixel coordinate
				Vector2 realPos = realPosFromPixel(x, y);

				//check nearby displacers
				bool displaced = false;
				foreach (Transform disp in displacers)
				{
					if((new Vector2(disp.position.x, disp.position.z) - realPos).sqrMagnitude < sqrRadius)
					{
						displaced = true;
						break;
                    }
				}
				if(displaced)
				{
					pixels[pixelIndex] = 255;
				}
				else
				{

					byte previousValue = pixels[pixelIndex];
					// The fade scales with elapsed time and is truncated to a byte: speed 255 and
					// dt 0.1 remove 25, so 30 drops to 5 and 20 clamps to 0 instead of wrapping.
					byte toRemove = (byte)(this.displacementFadeSpeed * dt);
					if(previousValue == 0)
					{
						pixelIndex++;
						continue;
					}
					if(previousValue <= toRemove)
					{
						previousValue = 0;
					}
					else
					{
						previousValue -= toRemove;
					}
					pixels[pixelIndex] = previousValue;
				}
				pixelIndex ++;
			}
		}
		displacementTexture.Apply();
	}

	Vector2 ori = Vector2.zero;
	float distBetweenPixels = -1;
	/// <summary>
	/// Maps a pixel to world XZ from the zone's lower-left corner, caching the corner and the
	/// spacing on first use: at resolution 4 the spacing is 0.25, so in a 10 by 10 zone pixel (4,
	/// 0) maps to (-4, -5).
	/// </summary>
	Vector2 realPosFromPixel(int x, int y)
	{
		if(ori == Vector2.zero)
		{
			ori = new Vector2(-zoneSize.x / 2, -zoneSize.y / 2);
		}
		if(distBetweenPixels == -1)
		{
			distBetweenPixels = 1f / displacementTextureResolution;
			Debug.Log(distBetweenPixels);
		}
		return ori + new Vector2(x * distBetweenPixels, y*distBetweenPixels);
	}

	private void GenerateDisplacementTexture()
	{
		// The cast applies to zoneSize before multiplying, so a 10.7-unit side at resolution 4
		// gives 40 pixels.
		int width = (int)zoneSize.x * displacementTextureResolution;
		int height = (int)zoneSize.y * displacementTextureResolution;
		displacementTexture = new Texture2D(width, height, TextureFormat.Alpha8, -1, false);
		displacementTexture.name = "displacementTex";
		Color32[] pixels = new Color32[width * height];

		//temp fill with full zero data
		Color32 defaultValue = new Color32(0, 0, 0, 0);
		for(int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = defaultValue;
		}

		displacementTexture.SetPixels32(pixels);
		displacementTexture.Apply();

		_renderer.material.SetTexture("_displacementTex", displacementTexture);
	}
}
