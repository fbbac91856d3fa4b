// Stand-in for the Unity engine, which is not rebuilt: textures, sprites and the UI components.
// Pictures are decoded for real; nothing is drawn.
using System;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4 }
	public enum RenderTextureFormat { ARGB32 }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		internal IntPtr mNativeTexture;

		public Texture2D(int pWidth, int pHeight, TextureFormat pFormat, bool pMipChain)
		{
			width = pWidth;
			height = pHeight;
		}

		// Decodes PNG or JPEG bytes and takes their size; false when they are no picture.
		public bool LoadImage(byte[] pData, bool pMarkNonReadable)
		{
			try
			{
				var xImage = ImageResult.FromMemory(pData, ColorComponents.RedGreenBlueAlpha);
				width = xImage.Width;
				height = xImage.Height;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static Texture2D CreateExternalTexture(int pWidth, int pHeight, TextureFormat pFormat, bool pMipChain, bool pLinear, IntPtr pNativeTexture)
		{
			return new Texture2D(pWidth, pHeight, pFormat, pMipChain) { mNativeTexture = pNativeTexture };
		}

		public void UpdateExternalTexture(IntPtr pNativeTexture) { mNativeTexture = pNativeTexture; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int pWidth, int pHeight, int pDepth, RenderTextureFormat pFormat)
		{
			width = pWidth;
			height = pHeight;
		}

		/// <summary>
		/// Frees nothing here, whereas Unity's Release frees the texture's GPU memory.
		/// </summary>
		public void Release() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot is dropped in this stub, whereas Unity's sprite keeps it.
		/// </summary>
		public static Sprite Create(Texture2D pTexture, Rect pRect, Vector2 pPivot) => new Sprite { texture = pTexture, rect = pRect };
	}

	public static class Graphics
	{
		// The renderer is not rebuilt: a blit draws nothing.
		public static void Blit(Texture pSource, RenderTexture pDest, Vector2 pScale, Vector2 pOffset) { }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private UnityAction mListeners;
		public void AddListener(UnityAction pCall) { mListeners += pCall; }
		public void Invoke() { mListeners?.Invoke(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic { public Sprite sprite { get; set; } }
	public class RawImage : Graphic { public Texture texture { get; set; } }
	public class Text : Graphic { public string text { get; set; } }

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}
}
