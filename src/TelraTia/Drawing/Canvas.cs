using System;
using UnityEngine;

namespace TelraTia.Drawing
{
	/// <summary>
	/// Drawing canvas: paints brush stamps along lines into a pixel buffer shown through a RenderTexture
	/// (CanvasTexture, set on the canvas renderer's material). Every stamp is also recorded in a coverage
	/// mask that a CanvasEvaluation reads to know which of its checkpoints were painted over.
	/// Texture positions are in pixels, row 0 at the bottom, as Unity lays out textures.
	/// </summary>
	public class Canvas : SubjectObserver
	{
		#region Fields

		[Header("Canvas")]
		[SerializeField]
		protected	Renderer					m_Renderer					= null;
		[SerializeField]
		protected	string						m_TexturePropertyName		= "_MainTex";
		[SerializeField]
		protected	int							m_TextureWidth				= 512;
		[SerializeField]
		protected	int							m_TextureHeight				= 512;
		[SerializeField]
		protected	Color						m_ClearColor				= new Color(0.0f, 0.0f, 0.0f, 0.0f);

		[Header("Brush")]
		[SerializeField]
		protected	Texture2D					m_BrushTexture				= null;
		[SerializeField]
		protected	Color						m_BrushColor				= Color.white;
		[Tooltip("Brush diameter in texture pixels.")]
		[SerializeField]
		protected	float						m_BrushSize					= 64.0f;
		[Tooltip("Distance between two stamps of a line, as a fraction of the brush size.")]
		[SerializeField]
		protected	float						m_BrushSpacing				= 0.25f;
		[SerializeField]
		protected	bool						m_IsBrushRotationEnabled	= false;
		[SerializeField]
		protected	bool						m_UseSmoothLine				= false;

		protected	RenderTexture				m_CanvasTexture				= null;
		protected	bool						m_OwnsCanvasTexture			= false;
		protected	Texture2D					m_UploadTexture				= null;
		protected	Color[]						m_Pixels					= null;
		protected	float[]						m_Coverage					= null;
		protected	int							m_Width						= 0;
		protected	int							m_Height					= 0;

		#endregion

		#region Properties

		/// <summary>
		/// The texture the canvas paints into. Setting it resizes the canvas to the texture and shows it on the renderer.
		/// </summary>
		public RenderTexture CanvasTexture
		{
			get { return m_CanvasTexture; }
			set
			{
				if (m_CanvasTexture == value)
				{
					return;
				}

				ReleaseOwnedTexture();
				m_CanvasTexture = value;

				if (m_CanvasTexture != null)
				{
					CreateBuffers(m_CanvasTexture.width, m_CanvasTexture.height);
					ApplyTextureToRenderer();
					UploadPixels();
				}
			}
		}

		/// <summary>
		/// Brush diameter in texture pixels.
		/// </summary>
		public float BrushSize
		{
			get { return m_BrushSize; }
			set { m_BrushSize = Mathf.Max(1.0f, value); }
		}

		public int Width
		{
			get { EnsureBuffers(); return m_Width; }
		}

		public int Height
		{
			get { EnsureBuffers(); return m_Height; }
		}

		#endregion

		#region MonoBehaviour Methods

		protected virtual void Awake()
		{
			if (m_Renderer == null)
			{
				m_Renderer = GetComponent<Renderer>();
			}

			EnsureBuffers();
			ApplyTextureToRenderer();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			ReleaseOwnedTexture();

			if (m_UploadTexture != null)
			{
				UnityEngine.Object.Destroy(m_UploadTexture);
				m_UploadTexture = null;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Clears the canvas to its clear colour.
		/// </summary>
		public void Clear()
		{
			Clear(m_ClearColor);
		}

		/// <summary>
		/// Fills the whole canvas with the given colour and forgets every painted stroke.
		/// </summary>
		public void Clear(Color color)
		{
			EnsureBuffers();

			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i]		= color;
				m_Coverage[i]	= 0.0f;
			}

			UploadPixels();
		}

		/// <summary>
		/// Turns the brush along the direction of the lines it paints.
		/// </summary>
		public void EnableBrushRotation(bool isEnabled)
		{
			m_IsBrushRotationEnabled = isEnabled;
		}

		/// <summary>
		/// Converts a world position into a canvas texture position (pixels). The canvas covers the bounds
		/// of its renderer (or of its BoxCollider2D); isInsideTexture tells whether the position falls on it.
		/// </summary>
		public Vector3 WorldPositionToTexturePosition(Vector3 worldPosition, Camera camera, out bool isInsideTexture)
		{
			EnsureBuffers();

			isInsideTexture = false;

			Bounds area;
			if (!TryGetCanvasWorldBounds(out area))
			{
				return Vector3.zero;
			}

			Vector3 min		= area.min;
			Vector3 max		= area.max;
			Vector3 point	= worldPosition;

			if (camera != null)
			{
				// Measure in the camera's view so a perspective or turned camera maps as the player sees it.
				min		= camera.WorldToViewportPoint(new Vector3(area.min.x, area.min.y, area.center.z));
				max		= camera.WorldToViewportPoint(new Vector3(area.max.x, area.max.y, area.center.z));
				point	= camera.WorldToViewportPoint(new Vector3(worldPosition.x, worldPosition.y, area.center.z));
			}

			float sizeX = max.x - min.x;
			float sizeY = max.y - min.y;
			if (Mathf.Approximately(sizeX, 0.0f) || Mathf.Approximately(sizeY, 0.0f))
			{
				return Vector3.zero;
			}

			float u = (point.x - min.x) / sizeX;
			float v = (point.y - min.y) / sizeY;

			isInsideTexture = u >= 0.0f && u <= 1.0f && v >= 0.0f && v <= 1.0f;

			return new Vector3(u * m_Width, v * m_Height, 0.0f);
		}

		/// <summary>
		/// Paints a straight line of brush stamps between two texture positions (one stamp when they are equal).
		/// </summary>
		public void RenderLine(Vector2 from, Vector2 to)
		{
			EnsureBuffers();

			PaintLine(from, to);
			UploadPixels();
		}

		/// <summary>
		/// Paints a curved line from 'from' to 'to' that leaves 'from' along the previous curve's end tangent,
		/// so successive touch moves draw a smooth stroke. Both directions are updated for the next call.
		/// </summary>
		public void RenderSmoothLine(Vector2 from, Vector2 to, ref Vector2 bezierLastDirection, ref Vector2 lastDirection)
		{
			EnsureBuffers();

			Vector2 segment		= to - from;
			float	distance	= segment.magnitude;

			if (distance <= Mathf.Epsilon || bezierLastDirection == Vector2.zero)
			{
				PaintLine(from, to);

				if (distance > Mathf.Epsilon)
				{
					bezierLastDirection	= segment / distance;
					lastDirection		= bezierLastDirection;
				}
			}
			else
			{
				Vector2 control		= from + bezierLastDirection * (distance * 0.5f);
				int		steps		= Mathf.Max(2, Mathf.CeilToInt(distance / Mathf.Max(1.0f, m_BrushSize * m_BrushSpacing)));
				Vector2 previous	= from;

				for (int i = 1; i <= steps; i++)
				{
					float	t		= (float)i / steps;
					float	it		= 1.0f - t;
					Vector2 point	= from * (it * it) + control * (2.0f * it * t) + to * (t * t);

					PaintLine(previous, point);
					previous = point;
				}

				Vector2 endTangent = to - control;
				bezierLastDirection	= endTangent.sqrMagnitude > Mathf.Epsilon ? endTangent.normalized : segment / distance;
				lastDirection		= segment / distance;
			}

			UploadPixels();
		}

		/// <summary>
		/// Forgets the directions of a smooth line so the next one starts straight.
		/// </summary>
		public void ResetRenderSmoothLine(ref Vector2 bezierLastDirection, ref Vector2 lastDirection)
		{
			bezierLastDirection	= Vector2.zero;
			lastDirection		= Vector2.zero;
		}

		/// <summary>
		/// Paints every paintable pixel of the canvas with the brush colour.
		/// </summary>
		public void Fill()
		{
			EnsureBuffers();

			for (int y = 0; y < m_Height; y++)
			{
				for (int x = 0; x < m_Width; x++)
				{
					BlendPixel(x, y, GetPaintMask(x, y));
				}
			}

			UploadPixels();
		}

		/// <summary>
		/// How much of the given texture position has been painted over, from 0 to 1.
		/// </summary>
		public float GetCoverage(Vector2 texturePosition)
		{
			EnsureBuffers();

			int x = Mathf.FloorToInt(texturePosition.x);
			int y = Mathf.FloorToInt(texturePosition.y);
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return 0.0f;
			}

			return m_Coverage[y * m_Width + x];
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// How much the brush may paint the given pixel, from 0 (protected) to 1. Subclasses restrict painting here.
		/// </summary>
		protected virtual float GetPaintMask(int x, int y)
		{
			return 1.0f;
		}

		protected void PaintLine(Vector2 from, Vector2 to)
		{
			Vector2 segment		= to - from;
			float	distance	= segment.magnitude;
			float	angle		= 0.0f;

			if (m_IsBrushRotationEnabled && distance > Mathf.Epsilon)
			{
				angle = Mathf.Atan2(segment.y, segment.x);
			}

			float	step		= Mathf.Max(1.0f, m_BrushSize * m_BrushSpacing);
			int		stamps		= Mathf.Max(1, Mathf.CeilToInt(distance / step));

			for (int i = 0; i <= stamps; i++)
			{
				PaintStamp(Vector2.Lerp(from, to, (float)i / stamps), angle);

				if (distance <= Mathf.Epsilon)
				{
					break;
				}
			}
		}

		protected void PaintStamp(Vector2 center, float angle)
		{
			float radius = Mathf.Max(0.5f, m_BrushSize * 0.5f);
			float cos = Mathf.Cos(-angle);
			float sin = Mathf.Sin(-angle);

			int minX = Mathf.Max(0, Mathf.FloorToInt(center.x - radius * 1.415f));
			int maxX = Mathf.Min(m_Width - 1, Mathf.CeilToInt(center.x + radius * 1.415f));
			int minY = Mathf.Max(0, Mathf.FloorToInt(center.y - radius * 1.415f));
			int maxY = Mathf.Min(m_Height - 1, Mathf.CeilToInt(center.y + radius * 1.415f));

			for (int y = minY; y <= maxY; y++)
			{
				for (int x = minX; x <= maxX; x++)
				{
					// Pixel centre in the brush's own frame, from -1 to 1.
					float dx = (x + 0.5f - center.x);
					float dy = (y + 0.5f - center.y);
					float bx = (dx * cos - dy * sin) / radius;
					float by = (dx * sin + dy * cos) / radius;

					float alpha;
					if (m_BrushTexture != null)
					{
						if (bx < -1.0f || bx > 1.0f || by < -1.0f || by > 1.0f)
						{
							continue;
						}

						alpha = m_BrushTexture.GetPixelBilinear((bx + 1.0f) * 0.5f, (by + 1.0f) * 0.5f).a;
					}
					else
					{
						alpha = (bx * bx + by * by) <= 1.0f ? 1.0f : 0.0f;
					}

					alpha *= GetPaintMask(x, y);
					if (alpha > 0.0f)
					{
						BlendPixel(x, y, alpha);
					}
				}
			}
		}

		protected void BlendPixel(int x, int y, float alpha)
		{
			if (alpha <= 0.0f)
			{
				return;
			}

			int		index	= y * m_Width + x;
			float	a		= Mathf.Clamp01(alpha * m_BrushColor.a);
			Color	dst		= m_Pixels[index];

			m_Pixels[index] = new Color(
				m_BrushColor.r * a + dst.r * (1.0f - a),
				m_BrushColor.g * a + dst.g * (1.0f - a),
				m_BrushColor.b * a + dst.b * (1.0f - a),
				a + dst.a * (1.0f - a));

			m_Coverage[index] = Mathf.Max(m_Coverage[index], Mathf.Clamp01(alpha));
		}

		/// <summary>
		/// World bounds the canvas texture is stretched over.
		/// </summary>
		protected bool TryGetCanvasWorldBounds(out Bounds area)
		{
			if (m_Renderer != null)
			{
				area = m_Renderer.bounds;
				if (area.size.x > 0.0f && area.size.y > 0.0f)
				{
					return true;
				}
			}

			BoxCollider2D box = GetComponent<BoxCollider2D>();
			if (box != null)
			{
				area = box.bounds;
				if (area.size.x > 0.0f && area.size.y > 0.0f)
				{
					return true;
				}
			}

			if (m_Renderer != null)
			{
				// A unit quad under the renderer's transform.
				Vector3 scale = m_Renderer.transform.lossyScale;
				area = new Bounds(m_Renderer.transform.position, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), 0.0f));
				return area.size.x > 0.0f && area.size.y > 0.0f;
			}

			area = new Bounds();
			return false;
		}

		#endregion

		#region Private Methods

		private void EnsureBuffers()
		{
			if (m_CanvasTexture == null)
			{
				m_CanvasTexture		= new RenderTexture(Mathf.Max(1, m_TextureWidth), Mathf.Max(1, m_TextureHeight), 0, RenderTextureFormat.ARGB32);
				m_CanvasTexture.Create();
				m_OwnsCanvasTexture	= true;
			}

			if (m_Pixels == null || m_Width != m_CanvasTexture.width || m_Height != m_CanvasTexture.height)
			{
				CreateBuffers(m_CanvasTexture.width, m_CanvasTexture.height);
			}
		}

		private void CreateBuffers(int width, int height)
		{
			m_Width		= Mathf.Max(1, width);
			m_Height	= Mathf.Max(1, height);
			m_Pixels	= new Color[m_Width * m_Height];
			m_Coverage	= new float[m_Width * m_Height];

			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = m_ClearColor;
			}

			if (m_UploadTexture != null)
			{
				UnityEngine.Object.Destroy(m_UploadTexture);
			}

			m_UploadTexture = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
		}

		private void UploadPixels()
		{
			if (m_CanvasTexture == null || m_UploadTexture == null)
			{
				return;
			}

			m_UploadTexture.SetPixels(m_Pixels);
			m_UploadTexture.Apply();
			Graphics.Blit(m_UploadTexture, m_CanvasTexture);
		}

		private void ApplyTextureToRenderer()
		{
			if (m_Renderer != null && m_CanvasTexture != null && !string.IsNullOrEmpty(m_TexturePropertyName))
			{
				m_Renderer.material.SetTexture(m_TexturePropertyName, m_CanvasTexture);
			}
		}

		private void ReleaseOwnedTexture()
		{
			if (m_OwnsCanvasTexture && m_CanvasTexture != null)
			{
				m_CanvasTexture.Release();
			}

			m_OwnsCanvasTexture = false;
		}

		#endregion
	}
}
