/*
 * Sets a UISprite's icon either from a MoneyType or from a case-insensitive alias looked up in a
 * table built in the constructor. SetValue passes its type to InitializeSprite, which changes only
 * the sprite name. SetIconType also applies the table's size as the sprite's scale, which
 * spriteScale reads back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class PopupIcon : MonoBehaviour
{
	public class PopupIconSprite
	{
		public string alias;
		public string name;
		public Vector2 size;
	}

	public UISprite moneySprite;
	public MoneyType moneyType;

	[HideInInspector] public bool displayLabel = true;
	[HideInInspector] public int index = 0;


	private List<PopupIcon.PopupIconSprite> popupIconSpriteList;

	/// <summary>
	/// Builds the alias table for each instance; each of the ten entries pairs an alias with a
	/// sprite name and a size used as localScale.
	/// </summary>
	public PopupIcon()
	{
		List<PopupIcon.PopupIconSprite> list = new List<PopupIcon.PopupIconSprite>();
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "nep",
			name = "icon_nep",
			size = new Vector2(24.9f, 33f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "essence",
			name = "icon_essence",
			size = new Vector2(31.1f, 34f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "tune",
			name = "icon_tune",
			size = new Vector2(29f, 29.5f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "gacha",
			name = "icon_gacha",
			size = new Vector2(29.7f, 32.5f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "r1",
			name = "icon_card_s_star_1",
			size = new Vector2(30f, 30f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "r2",
			name = "icon_card_s_star_2",
			size = new Vector2(30f, 30f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "r3",
			name = "icon_card_s_star_3",
			size = new Vector2(30f, 30f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "r4",
			name = "icon_card_s_star_4",
			size = new Vector2(30f, 30f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "r5",
			name = "icon_card_s_star_5",
			size = new Vector2(30f, 30f)
		});
		list.Add(new PopupIcon.PopupIconSprite
		{
			alias = "bait",
			name = "icon_bart",
			size = new Vector2(30f, 30f)
		});
		
		this.popupIconSpriteList = list;
	}

	public void SetValue(MoneyType type, int value)
	{
		this.InitializeSprite(type);
	}

	private void InitializeSprite(MoneyType type)
	{
		string spriteName = null;
		Vector2 spriteSize = new Vector2(40f, 40f);
		// Only TUNE, ESSENCE and GATCHAR_POINT map to sprites; any other type leaves the current
		// sprite unchanged.
		switch (type)
		{
		case MoneyType.TUNE:
			spriteName = "icon_tune";
			break;
		case MoneyType.ESSENCE:
			spriteName = "icon_essence";
			break;
		case MoneyType.GATCHAR_POINT:
			spriteName = "icon_gacha";
			break;
		}
		
		if (!string.IsNullOrEmpty(spriteName))
		{
			this.moneySprite.spriteName = spriteName;
		}
	}
	
	public void SetIconType(string type)
	{
		// Lowercases the input, so "Essence" matches "essence"; a null type throws here.
		type = type.ToLower();
		PopupIcon.PopupIconSprite value = this.popupIconSpriteList.Find((PopupIcon.PopupIconSprite p) => p.alias == type);
		if (value != null)
		{
			this.moneySprite.spriteName = value.name;
			this.moneySprite.transform.localScale = new Vector3(value.size.x, value.size.y, 1f);
		}
		else
		{
			// An unknown alias clears the sprite name but keeps the previous scale.
			this.moneySprite.spriteName = string.Empty;
		}
	}
	public Vector3 spriteScale { get { return this.moneySprite.transform.localScale; } }
}
