using UnityEngine;
using Xunit;

/// <summary>The pixel canvas: how a drawn image lands on the texture.</summary>
public class CanvasTests
{
	[Fact]
	public void OpaquePixelsReplaceHalfClearOnesBlendAndTheRestStays()
	{
		var red = new Texture2D(2, 2);
		red.SetPixels32(new[] { new Color32(200, 0, 0, 255), new Color32(200, 0, 0, 255), new Color32(200, 0, 0, 255), new Color32(200, 0, 0, 255) });
		var canvas = new Canvas(red);
		canvas.Draw(new[] { new Color32(0, 255, 0, 255), new Color32(0, 0, 0, 128) }, 2, 1, 0, 0);
		canvas.Apply();

		// Rows are kept bottom-up: the top row is the second half.
		Color32[] pixels = canvas.Texture.GetPixels32();
		Assert.Equal(new Color32(0, 255, 0, 255), pixels[2]);
		Assert.Equal(new Color32(99, 0, 0, 255), pixels[3]);
		Assert.Equal(new Color32(200, 0, 0, 255), pixels[0]);
	}
}
