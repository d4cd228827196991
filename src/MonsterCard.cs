/*
 * Renders one monster as a card in a list. A cached SimpleMonster is built from whichever source
 * was assigned: a Monster, an Enemy, a MonsterCollectionData or a bare number. That SimpleMonster,
 * together with a MonsterCardState of display flags, feeds Refresh, which sets the frame, labels,
 * gems, skill icon, band and texture. Most setters write into the state struct and then call
 * Refresh or a narrower update method, so assignments show at once. Large cards check the card
 * cache; on a miss they request a download and poll once a second until the image is cached or the
 * download callback arrives. Small cards load straight from the atlas, and selection changes are
 * reported through SelectAction.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

[AddComponentMenu("Zeus/Common/Monster Card")]
public class MonsterCard : ListViewItem<MonsterCard>
{
    /// <summary>
    /// Picks the small or large layout; it decides which atlas load and unload calls, which sprite
    /// name helpers and whether the cache and download path are used.
    /// </summary>
    public enum CardType
    {
        SMALL,
        LARGE
    }

    /// <summary>
    /// A plain value bag of display flags and texts. Because it is a struct, State returns a copy,
    /// and editing that copy changes nothing until it is assigned back through State, which also
    /// calls Refresh.
    /// </summary>
    public struct MonsterCardState
    {
        public bool dimmed;
        public bool selectable;
        public bool selected;
        public bool frameVisible;
        public bool deckBand;
        public string bandText;

        public MonsterField? statField;
        public string cardTextureName;
        public string centerText;

        /// <summary>
        /// A default struct would have every flag false; Create turns on only frameVisible, so a
        /// fresh card shows its frame once a visible monster is set.
        /// </summary>
        public static MonsterCardState Create()
        {
            return new MonsterCardState
            {
                frameVisible = true
            };
        }
    }

    public MonsterCard.CardType Type;

    public GameObject BandPanel;
    public UILabel BandLabel;
    public UISprite BandSprite;

    public GameObject FramePanel;
    public UISprite Frame;
    public UILabel Level;
    public UILabel Cost;
    public UISprite Grade;
    public UISprite Rarity;

    public UILabel centerLabel;

    public UITexture CardTexture;
    public bool EnableSkillIcon = true;

    public GameObject New;

    public GameObject DisabledSprite;
    
    public GameObject EventTagSprite;
    public GameObject SelectionPanelPrefab;
    public GameObject championshipBand;
    public UILabel StatLabel;

    public Action<MonsterCard, bool> SelectAction;

    public UISprite skillIcon;
    public UIAtlas combatSkillAtlas;
    public UIAtlas workerSkillAtlas;    

    public GameObject[] gemIcons;
    public GameObject cardLock;

    /// <summary>
    /// Starts from Create so frameVisible is already true before any Init or State assignment.
    /// </summary>
    private MonsterCard.MonsterCardState state = MonsterCard.MonsterCardState.Create();
    private GameObject selectionPanel;
    private GameObject check;
    private GameObject checkLabel;
    /// <summary>
    /// Forces RefreshCardTexture to load even when a texture is already attached; it is set
    /// whenever the monster changes or its download completes.
    /// </summary>
    private bool reloadCardTexture = true;
    /// <summary>
    /// The common view of the card's monster that Refresh reads. The monster field below keeps the
    /// full object for checks that need more, such as growable, gems, skills and the deck band.
    /// </summary>
    private SimpleMonster simpleMonster;
    private Monster monster;
    private Enemy enemy;
    private MonsterCollectionData monsterCollectionData;

    /// <summary>
    /// The original Level and Cost colors and the DisabledSprite tint, captured on the first
    /// Refresh that has a DisabledSprite, so dimming can be blended in and undone later.
    /// </summary>
    private Color? levelColor;
    private Color? costColor;
    private Color? disabledColor;

    private GameObject cachedGameObject;
    private Transform cachedTransform;
    /// <summary>
    /// Set by ShowDefaultFrame; on large cards it selects the plain frame branch in Refresh.
    /// </summary>
    private bool defaultFrame;

	public bool showCardLock = true;
	public int SlotNumber;
	public GameObject loadingTextureObject;
	/// <summary>
	/// Counts cache polls since the last download request; CheckMonsterCardDownloaded requests the
	/// card again after more than five.
	/// </summary>
	private int checkMonsterCardCount;

    /// <summary>
    /// End points of the color cycle that AnimateMonsterLabel applies to StatLabel for awakened
    /// monsters, one second in each direction.
    /// </summary>
    private Color gradientColor1 = new Color(0.8980392f, 0f, 0f, 1f);
    private Color gradientColor2 = new Color(0.28235295f, 0.85490197f, 1f, 1f);
    private const float gradientDuration = 1f;

    private void Awake()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Caches gameObject on first access so later reads skip the engine property.
    /// </summary>
    public GameObject GameObject
    {
        get
        {
            if (cachedGameObject == null)
            {
                cachedGameObject = gameObject;
            }
            return cachedGameObject;
        }
    }

    public Transform Transform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = GameObject.transform;
            }
            return cachedTransform;
        }
    }

    public SimpleMonster SimpleMonster
    {
        get { return simpleMonster; }
        // Every assignment, even of the same value, does three things: it stops any pending
        // download poll, unloads the current texture through the atlas call matching Type, and
        // forces a texture reload on the Refresh that follows. With null, Refresh hides the frame
        // panel and the gem icons.
        set
        {
            CancelInvoke("CheckMonsterCardDownloaded");

            simpleMonster = value;            
			if (Type == CardType.LARGE)            
				MonsterCardAtlas.UnloadLargeMonsterCard(CardTexture);			
            else
				MonsterCardAtlas.UnloadSmallMonsterCard(CardTexture);

            reloadCardTexture = true;
            Refresh();
			           
        }
    }

    public Monster Monster
    {
        get { return monster; }
        // The full monster is stored first, so the Refresh triggered inside the SimpleMonster
        // setter already sees it for the growable color, gems, skill icon and band.
        set
        {
            monster = value;
            SimpleMonster = (value == null) ? null : SimpleMonster.Create(value);
        }
    }

    public Enemy Enemy
    {
        get { return enemy; }
        set
        {
            enemy = value;
            SimpleMonster = (value == null) ? null : SimpleMonster.Create(value);
        }
    }
	
    /// <summary>
    /// Assigning the enemy already refreshes once. The flag is set afterwards and a second refresh
    /// applies it, so a large card switches to the plain frame; small cards ignore the flag.
    /// </summary>
    public void ShowDefaultFrame(Enemy enemy)
    {
        Enemy = enemy;
        defaultFrame = true;
        Refresh();
    }

    public int? MonsterNumber
    {
        get { return (SimpleMonster == null) ? (int?)null : SimpleMonster.monsterNum; }
        // Builds a SimpleMonster from the number alone and then hides the frame, so only the card
        // image and the overlays outside the frame panel remain.
        set
        {
            SimpleMonster = value == null ? null : SimpleMonster.Create((int)value);
            this.FrameVisible = false;
        }
    }

    public MonsterCollectionData MonsterCollectionData
    {
        get { return monsterCollectionData; }
        set
        {
            monsterCollectionData = value;
            SimpleMonster = (value == null) ? null : SimpleMonster.Create(value);
        }
    }

    public MonsterCard.MonsterCardState State
    {
        get { return state; }
        set
        {
            state = value;
            Refresh();
        }
    }

    public bool Selectable
    {
        get { return state.selectable; }
        set
        {
            // Turning selection off first clears Selected, which may fire SelectAction with false,
            // before the panel is refreshed and hidden.
            state.selectable = value;
            if (!state.selectable)
            {
                Selected = false;
            }
            Refresh();
        }
    }

    public bool Selected
    {
        get { return state.selected; }
        set
        {
            // A card that is not selectable can only become unselected. Refresh and SelectAction
            // run only when the stored value changes, so assigning the same value twice notifies
            // once.
            bool selected = state.selectable ? value : false;

            if (state.selected != selected)
            {
                state.selected = selected;
                Refresh();

                if (SelectAction != null)
                {
                    SelectAction(this, state.selected);
                }
            }
        }
    }

    public string BandText
    {
        get { return state.bandText; }
        set
        {
            // Only the band is redrawn; an empty text lets UpdateBand fall back to the deck label
            // when DeckBand is set.
            state.bandText = value;
            UpdateBand();
        }
    }

    public string CenterText
    {
        get { return state.centerText; }
        set
        {
            state.centerText = value;
            UpdateCenterLabel();
        }
    }

    public bool DeckBand
    {
        get { return state.deckBand; }
        set
        {
            state.deckBand = value;
            UpdateBand();
        }
    }

    public bool FrameVisible
    {
        get { return state.frameVisible; }
        set
        {
            state.frameVisible = value;
            Refresh();
        }
    }
    
    public bool Dimmed
    {
        get { return state.dimmed; }
        set
        {
            state.dimmed = value;
            Refresh();
        }
    }

    public MonsterField? StatField
    {
        get { return state.statField; }
        set
        {
            // Only the stat label is redrawn.
            state.statField = value;
            UpdateStatLabel();
        }
    }

    private void OnDestroy()
    {
		MonsterCardAtlas.UnloadLargeMonsterCard(CardTexture);        
    }

    /// <summary>
    /// Chooses the label text from statField: a number with thousands separators, the time since
    /// creation, or by default the monster name. With no field or no monster the label is disabled
    /// instead.
    /// </summary>
    private void UpdateStatLabel()
    {
        if (StatLabel != null)
        {
            Color color = Color.white;
			string text = null;
 
            if(state.statField != null && simpleMonster != null)
            {
                switch(state.statField.Value)
                {
                    case MonsterField.ATTACK_POWER:
                        // The "#,0" format groups thousands and drops decimals, so 12345 shows as
                        // 12,345 under an English culture.
                        text = simpleMonster.monsterStat.attackPower.ToString("#,0");
                        break;
                    case MonsterField.DILIGENCY:
                        text = simpleMonster.monsterStat.diligency.ToString("#,0");
                        break;
                    case MonsterField.HP:
                        text = simpleMonster.monsterStat.hp.ToString("#,0");
                        break;
                    case MonsterField.CREATE_DTM:
                        // createDtm is read as milliseconds since the Unix epoch in UTC; a value
                        // 90,000,000 ms before now gives a span of 25 hours.
                        TimeSpan elapsedTime = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(simpleMonster.createDtm);
                        text = FunctionUtil.TimeSpanToStringDays(elapsedTime);
                        break;
                    default:
                        // Monsters numbered 135 to 154 inclusive get a pink name. The check uses
                        // the full monster, so cards built from other sources keep white.
                        if (this.monster != null && this.monster.monsterNum >= 135 && this.monster.monsterNum <= 154)
                        {
                            color = new Color(1f, 0.5294118f, 0.87058824f, 255f);
                        }
                        text = simpleMonster.monsterName;
                        break;
                }
            }

            // The color is written only when there is text; for awakened monsters
            // AnimateMonsterLabel overwrites it every frame.
            StatLabel.enabled = text != null;
            if (text != null)
            {
                StatLabel.text = text;
                StatLabel.color = color;
            }
            StatLabel.effectColor = Color.black;
        }
    }

    private void UpdateCenterLabel()
    {
        if (centerLabel != null)
        {
            centerLabel.text = state.centerText;
            // The center text shows only while the card is not selectable and the text is
            // non-empty, so it is never visible at the same time as the selection panel.
            centerLabel.gameObject.SetActive(!state.selectable && !string.IsNullOrEmpty(state.centerText));
        }
    }

    /// <summary>
    /// An explicit bandText wins. Otherwise, with DeckBand set and a full monster, a combat monster
    /// gets the localized COMBAT label on a red band. A yard monster gets its first deck type's
    /// localized name on a green band, or an empty string when it has none, which hides the panel.
    /// </summary>
    private void UpdateBand()
    {
        string text = state.bandText;
        Color color = new Color(25f / 255f, 25f / 255f, 25f / 255f, 200f / 255f);
        if (string.IsNullOrEmpty(text) && state.deckBand && monster != null)
        {
            if (monster.isCombatMonster)
            {
                text = Localization.instance.Get("COMBAT");
                color = new Color(171f / 255f, 8f / 255f, 92f / 255f, 200f / 255f);
            }
            else if (monster.isYardMonster)
            {
                DeckType? deckType = monster.FirstDeckType();
                text = (deckType == null) ? string.Empty : Localization.instance.Get(deckType.ToString());
                color = new Color(7f / 255f, 135f / 255f, 71f / 255f, 200f / 255f);
            }
        }

        if (BandPanel != null)
        {
            BandPanel.SetActive(!string.IsNullOrEmpty(text));
        }
        if (BandLabel != null)
        {
            BandLabel.text = text ?? string.Empty;
        }
        // With a null text the sprite keeps its previous color; an empty string still recolors it
        // even though the panel is hidden.
        if (text != null && BandSprite != null)
        {
            BandSprite.color = color;
        }
    }

    /// <summary>
    /// Download callback. A callback for a number other than the current monster is ignored,
    /// because the card may have been reassigned while the download ran.
    /// </summary>
    private void OnCompleteDownloadMonsterCard(int monsterNum)
    {
        if (simpleMonster != null && monsterNum == simpleMonster.monsterNum)
        {
            reloadCardTexture = true;
            RefreshCardTexture();
        }
    }
	
	/// <summary>
	/// Does nothing when a texture is present and no reload is pending. A large card loads from the
	/// cache on a hit; on a miss it shows the loading object, requests a download and polls each
	/// second. A small card loads directly from the atlas.
	/// </summary>
	private void RefreshCardTexture()
	{
        if (CardTexture.mainTexture == null || this.reloadCardTexture)
        {
			          
            if (Type == CardType.LARGE)
            {
                // Stops any earlier poll so repeated refreshes do not stack InvokeRepeating
                // schedules.
                CancelInvoke("CheckMonsterCardDownloaded");
                
                // Awakened monsters use a separate cache entry, so the lookup key is the number
                // plus the awaken flag.
                if (simpleMonster != null && MonsterCardCacheManager.IsCached (simpleMonster.monsterNum, 
						simpleMonster.awaken ? MonsterCardCache.CardType.LARGE_MONSTER_AWAKEN : MonsterCardCache.CardType.LARGE_MONSTER))
                {
					if(loadingTextureObject)
						loadingTextureObject.SetActive(false);
	                MonsterCardAtlas.LoadLargeMonsterCard(CardTexture, simpleMonster);
                }
				else
				{					                        						
					if(loadingTextureObject)
						loadingTextureObject.SetActive(true);
					
					if(simpleMonster != null) {							
						MonsterCardCacheManager.DownloadMonsterCard(simpleMonster.monsterNum,                                                       
	                                                   simpleMonster.awaken ? MonsterCardCache.CardType.LARGE_MONSTER_AWAKEN : MonsterCardCache.CardType.LARGE_MONSTER,
	                                                   OnCompleteDownloadMonsterCard);
						// Resets the retry count for the new request; the first poll runs one
						// second later.
						checkMonsterCardCount = 0;							                                                       
						InvokeRepeating("CheckMonsterCardDownloaded", 1.0f, 1.0f);	                        
					}
				}
			}
            else
            {
				if(loadingTextureObject)
					loadingTextureObject.SetActive(false);
				
				MonsterCardAtlas.LoadSmallMonsterCard(CardTexture, simpleMonster);                
            }
        }	
	}

	/// <summary>
	/// Polls the cache once a second while a monster is set. On a hit it stops polling and loads
	/// the texture. After more than five misses it requests the download again and restarts the
	/// schedule with a fresh count.
	/// </summary>
	private void CheckMonsterCardDownloaded() {
		
		if(simpleMonster != null) {
			
			bool isCached = MonsterCardCacheManager.IsCached (simpleMonster.monsterNum,                                   
			                                     simpleMonster.awaken ? MonsterCardCache.CardType.LARGE_MONSTER_AWAKEN : MonsterCardCache.CardType.LARGE_MONSTER);
			
			if(!isCached) {
				
				// The count goes from 1 to 5 without action; the sixth miss makes it 6, which is
				// greater than 5, about six seconds after the request.
				if(++checkMonsterCardCount  > 5) {				
					CancelInvoke("CheckMonsterCardDownloaded");
					
					MonsterCardCacheManager.DownloadMonsterCard(simpleMonster.monsterNum,                                                       
					                                      simpleMonster.awaken ? MonsterCardCache.CardType.LARGE_MONSTER_AWAKEN : MonsterCardCache.CardType.LARGE_MONSTER,
					                                      OnCompleteDownloadMonsterCard);
					
					checkMonsterCardCount = 0;
					InvokeRepeating("CheckMonsterCardDownloaded", 1.0f, 1.0f);	
				}
				
			} else {												
				CancelInvoke("CheckMonsterCardDownloaded");
				
				reloadCardTexture = true;
			    RefreshCardTexture();
			}
		}		        
	}
    
    /// <summary>
    /// Blends the color toward the DisabledSprite tint, using the tint's alpha as the weight, and
    /// keeps the original alpha. For example, white with a tint of (0, 0, 0, 0.5) gives (0.5, 0.5,
    /// 0.5, 1). It reads disabledColor.Value, which Refresh fills from DisabledSprite.
    /// </summary>
    private Color CalcDisabledColor(Color color)
    {
        Color gray = disabledColor.Value;
        float f = gray.a;
        float cf = 1.0f - f;
        return new Color(color.r * cf + gray.r * f ,
             color.g * cf + gray.g * f,
             color.b * cf + gray.b * f,
             color.a);
    }

    /// <summary>
    /// Redraws the whole card from simpleMonster, monster and state. The frame, level, cost, grade,
    /// rarity and gems appear only when a monster is set, it is visible and frameVisible is on.
    /// Refresh then updates the skill icon, texture, stat label, band, center label, championship
    /// band, lock and event tag.
    /// </summary>
    public void Refresh()
    {
        bool cardFrameVisible = simpleMonster != null && simpleMonster.visible && state.frameVisible;

        // The selection panel is created on the first refresh that finds the card selectable and
        // is reused afterwards; its children named Checkmark and Label are looked up once.
        if (state.selectable && selectionPanel == null && SelectionPanelPrefab != null)
        {
            selectionPanel = NGUITools.AddChild(GameObject, SelectionPanelPrefab);
            Transform panel = selectionPanel.transform;
            check = panel.FindChild("Checkmark").gameObject;
            checkLabel = panel.FindChild("Label").gameObject;
        }

        if (selectionPanel != null)
        {
            selectionPanel.SetActive(state.selectable);
            if (check != null)
            {
                check.SetActive(state.selected);
            }
        }

        if (DisabledSprite != null)
        {
            // Colors are captured before any tint is applied, so undimming restores them;
            // capturing after dimming would store the tinted values.
            if (levelColor == null && Level != null)
            {
                levelColor = Level.color;
            }
            if (costColor == null && Cost != null)
            {
                costColor = Cost.color;
            }
            if (disabledColor == null)
            {
                disabledColor = DisabledSprite.GetComponent<UISprite>().color;
            }
            if (Level != null)
            {
                Level.color = state.dimmed ? CalcDisabledColor(levelColor.Value) : levelColor.Value;
            }
            if (Cost != null)
            {
                Cost.color = state.dimmed ? CalcDisabledColor(costColor.Value) : costColor.Value;
            }
            DisabledSprite.SetActive(state.dimmed);
        }

        FramePanel.SetActive(cardFrameVisible);
        if (cardFrameVisible)
        {
            string rarityName = Rarity == null ? string.Empty : Rarity.spriteName;
            Level.text = simpleMonster.level.ToString();

            // This replaces the level color chosen in the dimming block. A monster that cannot
            // grow gets red, tinted when dimmed; every other case gets a fixed light orange that
            // is not tinted.
            if (this.monster != null && !this.monster.growable)
            {
                Level.color = state.dimmed ? CalcDisabledColor(new Color(216f / 255f, 0, 0, 255f)) : new Color(216f / 255f, 0, 0, 255f);
            }
            else
            {
                Level.color = new Color(246f / 255f, 198f / 255f, 126f / 255f);
            }
          
            if (Cost != null)
            {
                Cost.text = simpleMonster.deckCost.ToString();
            }
            
            // Small cards use the small sprite helpers. Large cards use either the plain default
            // frame or the monster's own frame, grade and rarity.
            if(this.Type == CardType.SMALL)
            {
                if(Frame != null)
                {
                    Frame.spriteName = SpriteName.SmallMonsterCardFrame(simpleMonster);
                }

                if (Grade != null)
                {
                    Grade.spriteName = SpriteName.SmallMonsterCardGrade(simpleMonster);
                }

                if(Rarity != null)
                {
                    Rarity.spriteName = SpriteName.SmallMonsterCardRarity(simpleMonster);
                }
            }
            else if (defaultFrame)
            {
                if(Frame != null)
                {
                    // The plain frame is resized to its sprite and shifted to x 7, while the
                    // grade, the level and the child named LabelText are hidden.
                    Frame.spriteName = "cardCommon_l_base";
                }
                Frame.MakePixelPerfect();
                Frame.transform.localPosition = new Vector3(7, Frame.transform.localPosition.y, Frame.transform.localPosition.z);
                
                if(Grade != null)
                    Grade.gameObject.SetActive(false);
                if(Rarity != null)
                {
                    Rarity.spriteName = SpriteName.LargeMonsterCardRarity(simpleMonster);
                }
                if(Level != null)
                {
                    Level.gameObject.SetActive(false);
                }

                FramePanel.transform.FindChild("LabelText").gameObject.SetActive(false);
            }
            else
            {
                if(Frame != null)
                {
                    Frame.spriteName = SpriteName.LargeMonsterCardFrame(simpleMonster);
                }
                Frame.MakePixelPerfect();
                // The x offset goes back to 0 so a card that earlier showed the default frame
                // lines up again.
                Frame.transform.localPosition = new Vector3(0f, Frame.transform.localPosition.y, Frame.transform.localPosition.z);

                if (Grade != null)
                {
                    Grade.spriteName = SpriteName.LargeMonsterCardGrade(simpleMonster);
                }
                if (Rarity != null)
                {
                    Rarity.spriteName = SpriteName.LargeMonsterCardRarity(simpleMonster);
                }
            }

            // Rarity is resized only when its sprite name changed, compared with the name captured
            // at the start of this block.
            if (Rarity != null && rarityName != Rarity.spriteName)
            {
                Rarity.MakePixelPerfect();
            }

            // The three icons map to the first gem, the second gem and the skill gem. Each shows
            // only when its id is positive and the lookup returns a gem. Without exactly three
            // icons or without a full monster, every icon is hidden.
            if (gemIcons != null && gemIcons.Length == 3 && monster != null)
            {
                Gem gem;
                if (monster.gemFirst > 0)
                {
                    gem = monster.GetFirstGem();
                    if (gem != null)
                    {
                        gemIcons[0].GetComponent<UISprite>().spriteName = SpriteName.GetGemIconSpriteName(gem);
                        gemIcons[0].SetActive(true);
                    }
                    else
                    {
                        gemIcons[0].SetActive(false);
                    }
                }
                else
                {
                    gemIcons[0].SetActive(false);
                }

                if (monster.gemSecond > 0)
                {
                    gem = monster.GetSecondGem();
                    if (gem != null)
                    {
                        gemIcons[1].GetComponent<UISprite>().spriteName = SpriteName.GetGemIconSpriteName(gem);
                        gemIcons[1].SetActive(true);
                    }
                    else
                    {
                        gemIcons[1].SetActive(false);
                    }
                }
                else
                {
                    gemIcons[1].SetActive(false);
                }

                if (monster.gemSkill > 0)
                {
                    gem = monster.GetSkillGem();
                    if (gem != null)
                    {
                        gemIcons[2].GetComponent<UISprite>().spriteName = SpriteName.GetGemIconSpriteName(gem);
                        gemIcons[2].SetActive(true);
                    }
                    else
                    {
                        gemIcons[2].SetActive(false);
                    }
                }
                else
                {
                    gemIcons[2].SetActive(false);
                }
            }else if(gemIcons != null)
            {
                foreach (var go in gemIcons )
                {
                    go.SetActive(false);
                }
            }
        }
        else if(gemIcons != null)
        {
            foreach(var go in gemIcons)
            {
                go.SetActive(false);
            }
        }

        if (New != null)
        {
            // The new marker follows newCollected and is hidden when no monster is set.
            New.SetActive(simpleMonster != null && simpleMonster.newCollected);
        }

        // Runs after the frame block, so the skill icon is set whether or not the frame is
        // visible.
        SetMonsterSkillIcon();

        RefreshCardTexture();

        UpdateStatLabel();
        UpdateBand();
        UpdateCenterLabel();

        if(championshipBand != null)
        {
            // Hidden on every refresh; only UpdateChampionshipBand shows it again.
            championshipBand.SetActive(false);
        }

        if(cardLock != null)
        {
			// The lock shows when showCardLock is on and lockSell equals 1.
			cardLock.SetActive (showCardLock && simpleMonster != null && simpleMonster.lockSell == 1);
        }

        // With no monster, the event tag keeps its previous state.
        if(EventTagSprite != null && simpleMonster != null)
        {
            EventTagSprite.SetActive(simpleMonster.eventStageAppear);
        }        
    }

    /// <summary>
    /// A combat skill takes priority over a worker skill for the icon. With neither but a full
    /// monster, a generic icon from the combat atlas shows only if the monster's combat or worker
    /// skill lists have entries. With no full monster the icon is hidden.
    /// </summary>
    private void SetMonsterSkillIcon()
    {
        if (skillIcon == null)
            return;

        if (!EnableSkillIcon)
        {
            skillIcon.gameObject.SetActive(false);
            return;
        }

        CombatSkill combatSkill = monster != null ? monster.combatSkill : null;

        WorkerSkill workerSkill = monster != null ? monster.workerSkill : null;

        if (combatSkill != null || workerSkill != null)
        {
            if (combatSkill != null)
            {
                skillIcon.atlas = combatSkillAtlas;
                skillIcon.spriteName = SpriteName.CombatSkillIcon(combatSkill);	                                       
            }
            else if (workerSkill != null)
            {
                skillIcon.atlas = workerSkillAtlas;
                skillIcon.spriteName = SpriteName.WorkerSkillIcon(workerSkill);
            }
        }

        if (combatSkill != null || workerSkill != null)
        {
            skillIcon.gameObject.SetActive(true);
        }
        else if (monster != null)
        {
            skillIcon.atlas = combatSkillAtlas;
		    skillIcon.spriteName = "skill_icon_00";
			skillIcon.gameObject.SetActive ( ( monster.combatSkills != null && monster.combatSkills.Count > 0) || (monster.workerSkills != null && monster.workerSkills.Count > 0));
        }
        else
        {
            skillIcon.gameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// State is written directly without a refresh; the monster assignment then refreshes once with
	/// both in place. Assigning through State first would refresh twice.
	/// </summary>
	public void Init(Monster monster, MonsterCard.MonsterCardState state)
    {
        this.state = state;
        Monster = monster;
    }

    public void Init(MonsterCollectionData monsterCollectionData, MonsterCard.MonsterCardState state)
    {
        this.state = state;
        MonsterCollectionData = monsterCollectionData;
    }

    /// <summary>
    /// Runs the list item's own update, then animates the stat label every frame for awakened
    /// monsters.
    /// </summary>
    private void Update()
    {
        base.Update();

        if(monster!= null && monster.awaken)
        {
            AnimateMonsterLabel();
        }
    }

    private void AnimateMonsterLabel()
    {
        if(StatLabel != null)
        {
			// PingPong moves t from 0 to 1 over one second and back, so at Time.time 1.5 t is 0.5
			// and the color sits halfway between the two ends.
			float t = Mathf.PingPong(Time.time, gradientDuration) / gradientDuration;
			StatLabel.color = Color.Lerp(gradientColor1, gradientColor2, t);
            // Flags the label as changed so the new color is rebuilt this frame.
            StatLabel.MarkAsChangedLite();
        }

    }

    /// <summary>
    /// Acts only in the scenes named stage or ingame, and only with a monster assigned. When the
    /// player's rally history matches the stage's theme, it returns early for rally 1 on a
    /// different stage or when no time is left, leaving the band hidden from Refresh. Otherwise the
    /// band shows when the rally history marks this monster as a target.
    /// </summary>
    public void UpdateChampionshipBand(Stage stage, bool passGradeLevelType)
    {
        if (championshipBand == null)
        {
            return;
        }

        if ((Application.loadedLevelName == "stage") || (Application.loadedLevelName == "ingame"))
        {
            if (SimpleMonster != null)
            {
                Player player = SessionUtil.FindPlayer();

                if (player.playerRallyHistory != null && stage.themeNum == player.playerRallyHistory.themeNum)
                {
                    if ((player.playerRallyHistory.rallyNo == 1 &&
                        stage.stageNum != player.playerRallyHistory.stageNum) || 
                        player.playerRallyHistory.leftTime <= 0)
                    {
                        return;
                    }

                    championshipBand.SetActive(player.playerRallyHistory.IsTargetMonster(
                        SimpleMonster.monsterNum, 
                        SimpleMonster.rarity,
                        SimpleMonster.monsterGrade,
                        SimpleMonster.monsterType,
                        SimpleMonster.level, passGradeLevelType));                        
                }
            }
        }
    }
}
