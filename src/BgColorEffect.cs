using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the fight's background sprites while a long combo runs, from the colour they had when
/// SetOriginColor was called, and back.
/// </summary>
public class BgColorEffect : MonoBehaviour
{
	public List<UISprite> sprites = new List<UISprite>();
	public Color effectColor = new Color(1f, 0.8f, 0.4f, 1f);
	public float effectTime = 1f;

	readonly List<Color> origin = new List<Color>();
	float playUntil = -1f;

	public void SetOriginColor()
	{
		origin.Clear();
		foreach (UISprite s in sprites)
			origin.Add(s.color);
	}

	public void PlayColorEffect()
	{
		if (origin.Count != sprites.Count)
			SetOriginColor();
		playUntil = Time.time + effectTime;
		foreach (UISprite s in sprites)
			s.color = effectColor;
	}

	void Update()
	{
		if (playUntil < 0f || Time.time < playUntil)
			return;
		playUntil = -1f;
		for (int i = 0; i < sprites.Count && i < origin.Count; i++)
			sprites[i].color = origin[i];
	}
}
