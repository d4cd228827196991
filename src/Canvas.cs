/*
 * Software compositing on a CPU-side Color32 buffer: Draw blends source pixels into the buffer at
 * a top-left offset, and Apply uploads the buffer. Nothing reaches the texture until Apply.
 */
using System;

using UnityEngine;

public class Canvas
{
    private Texture2D texture;
    private Color32[] pixels;

    //空のテクスチャで初期化 + 画像元データが必要な場合（元画像は残す）
    public Canvas(Texture2D tex)
    {
        // The buffer starts as the source image while the output texture is a new, blank one of
        // the same size, so Apply writes the source plus everything drawn.
        pixels = tex.GetPixels32();
        texture = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, false);
    }

    //テキスト（バイナリ）から初期化
    public Canvas(TextAsset bin)
    {
        texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        // LoadImage replaces the 1x1 placeholder with the decoded image size.
        texture.LoadImage(bin.bytes);
        pixels = texture.GetPixels32();
    }

    public Texture2D Texture
    {
        get
        {
            return this.texture;
        }
    }

    //画像描画
    public void Draw(Texture2D src, int x, int y)
    {
        Draw(src.GetPixels32(), src.width, src.height, x, y);
    }

    public void Draw(Canvas.TexturePixels src, int x, int y)
    {
        Draw(src.pixels, src.width, src.height, x, y);
    }

    public class TexturePixels
    {
        public TexturePixels(Texture2D tex)
        {
            this.width = tex.width;
            this.height = tex.height;
            this.pixels = tex.GetPixels32();
        }
        public int width { get; private set; }
        public int height { get; private set; }
        public Color32[] pixels { get; private set; }
    }


    //色付けをしながら画像描画
    public void Draw(Color32[] srcPixels, int width, int height, int left, int top, Nullable<Color> color = null)
    {
        int dstWidth = texture.width;
        int dstHeight = texture.height;

        // GetPixels32 arrays store rows bottom-up, so y here counts from the top. On a 10-wide,
        // 10-high destination with top 2 and left 3, source row 0 lands at index (10-1-2)*10+3 =
        // 73.
        for (int y = height - 1; y >= 0; --y)
        {
            int srcline = (height - 1 - y) * width;
            // No clipping is done: the rectangle must lie inside the destination.
            int dstline = (dstHeight - 1 - (y + top)) * dstWidth + left;
            for (int x = 0; x < width; ++x)
            {
                Color32 dst = pixels[dstline];
                Color32 src = srcPixels[srcline];

                if (color != null)
                {
                    // Tinting multiplies every channel, alpha included.
                    src = (Color32)(color.Value * (Color)src);
                }

                if (src.a == 255)
                {
                    dst = src;
                }
                else if (src.a > 0)
                {
                    // Partial alpha lerps the colour and keeps the destination alpha. At alpha
                    // 128, dst r 0 and src r 200 gives 100; alpha 0 leaves dst unchanged.
                    float blend = (float)src.a / 255.0f;
                    dst = new Color32(
                        (byte)Mathf.Lerp((float)dst.r, (float)src.r, blend),
                        (byte)Mathf.Lerp((float)dst.g, (float)src.g, blend),
                        (byte)Mathf.Lerp((float)dst.b, (float)src.b, blend),
                        dst.a);
                }

                pixels[dstline] = dst;

                ++srcline;
                ++dstline;
            }
        }
    }

    //画像反映
    public void Apply()
    {
        this.texture.SetPixels32(pixels);
        this.texture.Apply();
    }
}
