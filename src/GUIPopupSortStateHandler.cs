/*
 * Shows a modal filter-and-sort popup over a list of ItemCharSupporterInfo entries and hands the
 * result back through a callback. A caller invokes display with a filter mode, a hash code, the
 * source list and a SortDelegate. display freezes the rest of the GUI, and it copies the list and
 * resets the checkbox state only when the hash code changes. While the popup is open,
 * onDummyDrawComponent draws the background, the sort dropdown and the checkboxes for the current
 * FilterMethod, and sends clicks back through GUIMain to onButtonPressed, which toggles flags.
 * Pressing btnOk runs sort, which filters the copied list against those flags, orders it by the
 * chosen SortMethod and passes it to the delegate before unfreezing the GUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameEnum;

/// <summary>
/// Kept to one live instance through Awake; a second copy destroys its own GameObject and never
/// allocates its lists.
/// </summary>
public class GUIPopupSortStateHandler : GUIStateHandler
{
	/// <summary>
	/// Set by the first instance to wake, and cleared in OnDestroy only while it still points at
	/// that same object.
	/// </summary>
	private static GUIPopupSortStateHandler _instance = null;
	
	/// <summary>
	/// Private copy of the caller's entries without nulls, refilled by display only when the hash
	/// code changes; sort reads it and never changes it.
	/// </summary>
	private List<ItemCharSupporterInfo> _inputList;
	/// <summary>
	/// Reused output buffer that sort clears each time; the delegate receives this same list
	/// object, so its contents change on the next Ok press.
	/// </summary>
	private List<ItemCharSupporterInfo> _sortedList;
	
	/// <summary>
	/// Each flag or slot is true when that category is kept. All start false here and are set true
	/// by reset, which display calls whenever it gets a new hash code.
	/// </summary>
	private bool _checkChar = false;
	private bool _checkSupporter = false;
	/// <summary>
	/// Slot i matches chkWeapon i and the i-th WeaponType in the tables used by both drawing and
	/// sort; these array sizes must match the name tables in onButtonPressed and the loop bounds in
	/// reset.
	/// </summary>
	private bool[] _checkWeapon = new bool[8];
	private bool[] _checkArmor = new bool[3];
	private bool[] _checkBaoZang = new bool[1];
	private bool[] _checkSuiPan = new bool[4];
	private bool[] _checkJunXu = new bool[3];
	/// <summary>
	/// Five slots although getRare may return 5: sort folds rarity 5 into slot 4, and the chkRare4
	/// box shows Rare text 5.
	/// </summary>
	private bool[] _checkRare = new bool[5];
	/// <summary>
	/// Indexed directly by getQuality in sort, so qualities must fall in 0..4.
	/// </summary>
	private bool[] _checkStar = new bool[5];
	
	/// <summary>
	/// Stored by display and called on Ok; when it is null the sort still runs but nothing receives
	/// the result.
	/// </summary>
	private SortDelegate _sortDelegate = null;
	
	/// <summary>
	/// Last hash code accepted by display. A matching code on the next call keeps the previous list
	/// and the user's checkbox and sort choices.
	/// </summary>
	private int _preInputHashCode = 0;
	
	/// <summary>
	/// True while the sort dropdown is shown; it blocks checkbox clicks and makes Ok and Cancel
	/// draw as plain, unclickable textures.
	/// </summary>
	private bool _openedPopup = false;
	
	/// <summary>
	/// Row index of the chosen dropdown entry, also cast straight to SortMethod in sort, so the
	/// label order must follow the enum order.
	/// </summary>
	private int _sortIndex;
	
	/// <summary>
	/// Picks which checkbox set is drawn and which category test sort applies.
	/// </summary>
	private FilterMethod _filterMethod;
	
	public GUIPopupSortStateHandler ()
	{
	}
	
	/// <summary>
	/// Duplicates return before allocating, so only the registered instance has non-null lists.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		
		_instance = this;
		
		_inputList = new List<ItemCharSupporterInfo>();
		_sortedList = new List<ItemCharSupporterInfo>();
	}
	
	/// <summary>
	/// Only the registered instance clears the static, so destroying a duplicate leaves the live
	/// one reachable through Instance.
	/// </summary>
	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;	
		}	
	}
	
	public static GUIPopupSortStateHandler Instance
	{
		get
		{
			return _instance;	
		}
	}
	
	public 	override void init()
	{
		
	}
	
	/// <summary>
	/// Passed to GUIMain.setNonFreezableComponentGroup by display just before the rest of the GUI
	/// is frozen.
	/// </summary>
	public 	override 	string	getName()
	{
		return "PopupSort";
	}
	
	/// <summary>
	/// Handles clicks in the sortContent group only and returns true once a name matches; other
	/// groups and unknown names return false. Each checkbox branch finds the clicked name's
	/// position in a local table and flips that slot, so the table order sets what each slot means.
	/// </summary>
	public 	override	bool 	onButtonPressed( GUIMain.GUIComponentGroup 	componentGroup, 
											 int 						listItemIndex, 
											 GUIMain.GUIComponent 		component )
	{
		string 	groupName 	= componentGroup._groupName;
		string 	componentName 			= component._name;
		
		if (groupName == "sortContent")
		{
			if (componentName == "btnSelectSort" || 
			    componentName == "txtSort")
			{
				// Opens or closes the sort dropdown; choosing a row in onDummyDrawComponent also
				// closes it.
				_openedPopup = _openedPopup ? false : true;
				return true;
			}
			else if (componentName == "chkChar")
			{
				_checkChar = !_checkChar;
				return true;
			}
			else if (componentName == "chkSupporter")
			{
				_checkSupporter = !_checkSupporter;
				return true;
			}
			else if (componentName == "chkWeapon0" || componentName == "chkWeapon1" || 
					 componentName == "chkWeapon2" || componentName == "chkWeapon3" ||
					 componentName == "chkWeapon4" || componentName == "chkWeapon5" ||
					 componentName == "chkWeapon6" || componentName == "chkWeapon7" )
			{
				// The position in this table is the _checkWeapon slot, so chkWeapon3 flips slot 3.
				// The outer condition guarantees a match, so compIndex never falls back to its
				// default of 0.
				string[] elements = 
				{
					"chkWeapon0","chkWeapon1","chkWeapon2","chkWeapon3",
					"chkWeapon4","chkWeapon5","chkWeapon6","chkWeapon7",
					
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkWeapon[compIndex] = !_checkWeapon[compIndex];	
				return true;
			}
			else if (componentName == "chkHelmet"  ||
					 componentName == "chkBodyArmor"  ||
					 componentName == "chkLegArmor" )
			{
				string[] elements = 
				{
					"chkHelmet","chkBodyArmor","chkLegArmor"
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkArmor[compIndex] = !_checkArmor[compIndex];	
				return true;
			}
			else if (componentName == "chkSlotItem" )
			{
				// A one-entry table, so chkSlotItem always flips slot 0.
				string[] elements = 
				{
					"chkSlotItem",
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkBaoZang[compIndex] = !_checkBaoZang[compIndex];	
				return true;
			}
			else if (componentName == "chkSuiPan1" || 
					 componentName == "chkSuiPan2" || 
					 componentName == "chkSuiPan3" || 
					 componentName == "chkSuiPan4" )
			{
				// Names start at 1 but slots start at 0: chkSuiPan1 flips slot 0 and chkSuiPan4
				// flips slot 3.
				string[] elements = 
				{
					"chkSuiPan1","chkSuiPan2","chkSuiPan3","chkSuiPan4"
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkSuiPan[compIndex] = !_checkSuiPan[compIndex];	
				return true;
			}
			else if (componentName == "chkFoodHp" || 
					 componentName == "chkFoodMp" ||
					 componentName == "chkRevive" )
			{
				string[] elements = 
				{
					"chkFoodHp","chkFoodMp","chkRevive"
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkJunXu[compIndex] = !_checkJunXu[compIndex];	
				return true;
			}
			else if (componentName == "chkRare0" || 
					 componentName == "chkRare1" || 
					 componentName == "chkRare2" || 
					 componentName == "chkRare3" ||
					 componentName == "chkRare4" )
			{
				string[] elements = 
				{
					"chkRare0","chkRare1","chkRare2","chkRare3","chkRare4"
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkRare[compIndex] = !_checkRare[compIndex];	
				return true;
			}
			else if (componentName == "chkStar0" || 
					 componentName == "chkStar1" || 
					 componentName == "chkStar2" || 
					 componentName == "chkStar3" ||
					 componentName == "chkStar4" )
			{
				string[] elements = 
				{
					"chkStar0","chkStar1","chkStar2","chkStar3","chkStar4"
				};
				
				int compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				_checkStar[compIndex] = !_checkStar[compIndex];	
				return true;
			}
			else if (componentName == "btnOk")
			{
				// Filtering and sorting happen only here; earlier toggles just change flags. The
				// delegate gets the list before the GUI is unfrozen.
				sort();
				
				if (_sortDelegate != null)
				{
					_sortDelegate(_sortedList);	
				}
				
				GUIMain.Instance.setFreezeGUI(false);
				return true;
			}
			else if (componentName == "btnCancel")
			{
				// Cancel only unfreezes. The edited flags and sort index stay, and they reappear
				// if display is next called with the same hash code.
				GUIMain.Instance.setFreezeGUI(false);
				return true;
			}
		}		
		
		
		return false; 	
	}
	
	/// <summary>
	/// Draws components of sortBg and sortContent and returns true to claim them; other groups
	/// return false and get default drawing. Every sortContent component is claimed, so a checkbox
	/// outside the current FilterMethod is simply not drawn.
	/// </summary>
	public 	override 	bool onDummyDrawComponent( GUIMain.GUIComponentGroup 	componentGroup, 
												   int 								listItemIndex, 
												   GUIMain.GUIComponent 			component )
	{
		string 	groupName 	= componentGroup._groupName;
		string 	componentName 			= component._name;
		Rect	componentRect			= component._rect;		
		
		if (componentGroup._groupName == "sortBg")
		{
			if (componentName == "bg")
			{
				Matrix4x4 	defaultGUIMatrix;
		      
		        // Closes the current GUI group and draws with an identity matrix so the texture
		        // fills the screen in raw pixels, then restores the matrix and reopens a group on
		        // the component rect to keep Begin and End calls balanced.
		        GUI.EndGroup();
		        
		        defaultGUIMatrix  = GUI.matrix;
		        GUI.matrix = Matrix4x4.identity;	        
		        
		        Rect newRect = componentRect;
		        
		        newRect.x = newRect.y = 0;
		        newRect.width = Screen.width;
		        newRect.height = Screen.height;
				GUI.DrawTexture(newRect, component._texture2DList[0]);
				
				GUI.matrix = defaultGUIMatrix;
		        GUI.BeginGroup(componentRect);
		        
		        return true;
			}
		}		
		else if (groupName == "sortContent")
		{
			// While the dropdown is open these buttons are drawn as bare textures with no click
			// test, so Ok and Cancel cannot fire.
			if (componentName == "btnCancel" || componentName == "btnOk")
			{
				if (_openedPopup)
				{
					GUI.DrawTexture(componentRect, component._texture2DList[0]);
				}
				else
				{
					GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
				}
				
				return true;
			}
			else if (componentName == "txtSort")
			{
				// The label style is a shared static, so its color is saved here and put back
				// before returning.
				Color precolor = GUIMain._middleLeftLabel.normal.textColor;
				GUIMain._middleLeftLabel.normal.textColor = Color.black;
				
				GUIMain.Instance.drawScaleTexture(componentRect, component._texture2DList[0]);
				componentRect.x += 10.0f;

				// Text ids for the six sort choices in SortMethod order; the box shows the
				// currently chosen one.
				int[] indexArr = new int[]{77,78,81,82,83,84};	
						
				if (_sortIndex <= (indexArr).Length)
				{
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.Extra, indexArr[_sortIndex]), GUIMain._middleLeftLabel);
				}
				
				// Sends the click to GUIMain.onButtonPressed with this component; this handler's
				// txtSort branch toggles the dropdown.
				if (GUIMain.Instance.drawDummyButton(componentRect))
				{
					GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
				}
				
				GUIMain._middleLeftLabel.normal.textColor = precolor;
				return true;
			}
			else if (componentName == "sortListPopup")
			{
				// Draws the six choices as 36-pixel rows 46 pixels apart, starting 10 pixels in;
				// row i sits at y + 10 + 46·i, so the fourth row is at y + 148. Clicking a row
				// stores i in _sortIndex and closes the dropdown.
				if (_openedPopup)
				{
					Color precolor = GUIMain._upperLeftLabel.normal.textColor;
					GUIMain._upperLeftLabel.normal.textColor = Color.black;
					
					GUIMain.Instance.drawScaleTexture(componentRect, component._texture2DList[1]);
					componentRect.x += 10.0f;
					componentRect.y += 10.0f;
					componentRect.height = 36.0f;
				
					int[] indexArr = new int[]{77,78,81,82,83,84};	
					for (int i = 0 ; i < indexArr.Length ; i++)
					{
						GUI.Label(componentRect,TextResLang.get(GameConfig.TextResGroupEnum.Extra, indexArr[i]), GUIMain._upperLeftLabel);
						
						if (GUIMain.Instance.drawDummyButton(componentRect))
						{
							_sortIndex = i;
							_openedPopup = false;
						}
						
						componentRect.y += 46.0f;						
					}			
					
					GUIMain._upperLeftLabel.normal.textColor = precolor;
				}
				
				return true;
			}
			else if (componentName == "chkRare0" || componentName == "chkRare1" || 
					 componentName == "chkRare2" || componentName == "chkRare3" || 
					 componentName == "chkRare4")
			{
				string[] elements = 
				{
					"chkRare0","chkRare1","chkRare2","chkRare3","chkRare4"
				};
				
				// Rare text ids for the five boxes, so chkRare4 shows text 5, the rarity that sort
				// folds into slot 4.
				int[] indexArr = new int[]{0,1,2,3,5};	
				int 	compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				// Texture 0 is drawn always and texture 1 is overlaid only while the slot is set.
				GUI.DrawTexture(componentRect, component._texture2DList[0]);							
				if (_checkRare[compIndex])
				{
					GUI.DrawTexture(componentRect, component._texture2DList[1]);	
				}
				
				componentRect.x += 50.0f;
				
				GUI.Label(componentRect, 
						  TextResLang.get(GameConfig.TextResGroupEnum.Rare, indexArr[compIndex]));
				
				componentRect.x -= 50.0f;
				
				// Widens the hit rect by 60 pixels so the label to the right also takes clicks.
				componentRect.width += 60.0f;
				
				
				// Clicks are ignored while the dropdown is open; inside this branch the group-name
				// test is always true.
				if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
				{
					GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
				}
				
				return true;
			}
			else if (componentName == "chkStar0" || componentName == "chkStar1" || 
					 componentName == "chkStar2" || componentName == "chkStar3" ||
					 componentName == "chkStar4")
			{
				string[] elements = 
				{
					"chkStar0","chkStar1","chkStar2","chkStar3","chkStar4"
				};
				
				int 	compIndex = 0;	
				for (int i = 0 ; i < elements.Length ; i++)
				{
					if (elements[i] == componentName)
					{
						compIndex = i;	
						break;
					}
				}
				
				GUI.DrawTexture(componentRect, component._texture2DList[0]);							
				if (_checkStar[compIndex])
				{
					GUI.DrawTexture(componentRect, component._texture2DList[1]);	
				}
				
				float preComponentX = componentRect.x;
				componentRect.x += 50.0f;
				
				// Draws compIndex + 1 star icons 32 pixels apart after a 50-pixel gap. For
				// chkStar2 that is three stars, and the hit rect grows by 50 + 32·2 = 114 pixels
				// to cover them.
				for (int i = 0 ; i <= compIndex ; i++)
				{
					GUI.DrawTexture(componentRect, component._texture2DList[2]);																			
					componentRect.x += 32;
				}
				
				componentRect.x = preComponentX;
				componentRect.width += (50 + 32 * compIndex);
				
				if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
				{
					GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
				}
				
				return true;
			}
			else if (_filterMethod == FilterMethod.CANG_KU_JIANG_FU)
			{
				if (componentName == "chkChar")
				{
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkChar)
					{
						GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
					
					componentRect.x += 50.0f;
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.Attribute, 20));
					componentRect.x -= 50.0f;
					
					componentRect.width += 60.0f;
					
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
						GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
					
					return true;
				}
				else if (componentName == "chkSupporter")
				{
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkSupporter)
					{
						GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
					
					componentRect.x += 50.0f;
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.Attribute, 70));
					componentRect.x -= 50.0f;
					
					componentRect.width += 60.0f;
					
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
						GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
					
					return true;
				}
			}
			else if (_filterMethod == FilterMethod.CANG_KU_WEAPON)
			{
				if (componentName == "chkWeapon0" || componentName == "chkWeapon1" || 
				    componentName == "chkWeapon2" || componentName == "chkWeapon3" ||
				    componentName == "chkWeapon4" || componentName == "chkWeapon5" ||
				    componentName == "chkWeapon6" || componentName == "chkWeapon7" )
				{
					string[] elements = 
					{
						"chkWeapon0","chkWeapon1","chkWeapon2","chkWeapon3",
						"chkWeapon4","chkWeapon5","chkWeapon6","chkWeapon7",
					};
					
					// Same WeaponType order as the table in sort, so slot i is labeled and
					// filtered as the same weapon type.
					int[] arrEquipWeaponIndex = 
					{
						(int)WeaponType.LSWORD, (int)WeaponType.SPEAR, (int)WeaponType.KNIFE, (int)WeaponType.WSWORD_2H,
						(int)WeaponType.CLAW_2H, (int)WeaponType.GUN_2H, (int)WeaponType.NSHOOT_2H, (int)WeaponType.WMALLET_2H
					};
					
					int 	compIndex = 0;	
					for (int i = 0 ; i < elements.Length ; i++)
					{
						if (elements[i] == componentName)
						{
							compIndex = i;	
							break;
						}
					}

					
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkWeapon[compIndex])
					{
						GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
					
					// Weapon boxes use a 40-pixel label offset and widen the hit rect by 40 rather
					// than 60.
					componentRect.x += 40;
				
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.WeaponType, arrEquipWeaponIndex[compIndex]));
					componentRect.x -= 40;
					componentRect.width += 40.0f;
					
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
						GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
					
					return true;
				}
			}
			else if (_filterMethod == FilterMethod.CANG_KU_ARMOR)
			{
				if (componentName == "chkHelmet" || 
				    componentName == "chkBodyArmor"  ||
				    componentName == "chkLegArmor" )
				{
					string[] elements = 
					{
					   	"chkHelmet","chkBodyArmor","chkLegArmor"
					};
					
					int[] arrArmorIndex = 
					{
					   2, 3, 4
					};
					
					int 	compIndex = 0;	
					for (int i = 0 ; i < elements.Length ; i++)
					{
					  	if (elements[i] == componentName)
					  	{
					  		compIndex = i;	
					  		break;
					  	}
					}
						
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkArmor[compIndex])
					{
					  	GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
						
					componentRect.x += 50.0f;
					
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.ItemType, arrArmorIndex[compIndex]));
					componentRect.x -= 50.0f;
					
					componentRect.width += 60.0f;
						
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
					  	GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
						
					return true;
				}
			}
			else if (_filterMethod == FilterMethod.CANG_KU_BAO_ZANG)
			{
				if (componentName == "chkSlotItem")
				{
					string[] elements = 
					{
					   	"chkSlotItem",
					};
					
					int[] arrSlotItemIndex = 
					{
					   19, 21
					};

					int 	compIndex = 0;	
					for (int i = 0 ; i < elements.Length ; i++)
					{
					  	if (elements[i] == componentName)
					  	{
					  		compIndex = i;	
					  		break;
					  	}
					}
						
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkBaoZang[compIndex])
					{
					  	GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
						
					componentRect.x += 50.0f;
					
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.ItemType, arrSlotItemIndex[compIndex]));
					componentRect.x -= 50.0f;
					
					componentRect.width += 60.0f;
						
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
					  	GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
						
					return true;
				}
			}
			else if (_filterMethod == FilterMethod.CANG_KU_SUI_PAN)
			{
				if (componentName == "chkSuiPan1" || 
				    componentName == "chkSuiPan2" || 
				    componentName == "chkSuiPan3" || 
				    componentName == "chkSuiPan4" )
				{
					string[] elements = 
					{
					   	"chkSuiPan1","chkSuiPan2","chkSuiPan3","chkSuiPan4"
					};
					
					int[] arrSuiPanIndex = 
					{
						21, 22, 23, 24,
					};
					
					int 	compIndex = 0;	
					for (int i = 0 ; i < elements.Length ; i++)
					{
					  	if (elements[i] == componentName)
					  	{
					  		compIndex = i;	
					  		break;
					  	}
					}
						
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkSuiPan[compIndex])
					{
					  	GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
						
					// SuiPan labels sit 70 pixels right of the box, while the hit rect still grows
					// by 60.
					componentRect.x += 70.0f;
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.ItemType, arrSuiPanIndex[compIndex]));
					
					componentRect.x -= 70.0f;
					componentRect.width += 60.0f;
						
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
					  	GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
						
					return true;
				}
			}
			else if (_filterMethod == FilterMethod.CANG_KU_JUN_XU)
			{
				if (componentName == "chkFoodHp" || 
				    componentName == "chkFoodMp" ||
				    componentName == "chkRevive" )
				{
					string[] elements = 
					{
					   	"chkFoodHp","chkFoodMp","chkRevive"
					};
					
					int[] arrJunXuIndex = 
					{
					   10, 11, 12
					};
					
					int 	compIndex = 0;	
					for (int i = 0 ; i < elements.Length ; i++)
					{
					  	if (elements[i] == componentName)
					  	{
					  		compIndex = i;	
					  		break;
					  	}
					}
						
					GUI.DrawTexture(componentRect, component._texture2DList[0]);							
					if (_checkJunXu[compIndex])
					{
					  	GUI.DrawTexture(componentRect, component._texture2DList[1]);	
					}
						
					componentRect.x += 50.0f;
					GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.ItemType, arrJunXuIndex[compIndex]));
					
					componentRect.x -= 50.0f;
					componentRect.width += 60.0f;
						
					if (!((_openedPopup && componentGroup._groupName == "sortContent")) && GUIMain.Instance.drawDummyButton(componentRect))
					{
					  	GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
						
					return true;
				}
			}
					
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Opens the popup by freezing every other group and recording the filter mode. The list is
	/// reloaded and the choices reset only when hashCode differs from the last accepted one, so
	/// reopening with the same code keeps earlier choices. The delegate is replaced on every call.
	/// </summary>
	public	void display(	FilterMethod filterMethod, int hashCode, List<ItemCharSupporterInfo> inputItemCharSupporterInfoList,
							SortDelegate sortDelegate)
	{		
		GUIMain.Instance.setNonFreezableComponentGroup(getName());
		GUIMain.Instance.setFreezeGUI(true);	
		
		_filterMethod = filterMethod;
		
		_openedPopup = false;
		
		if (_preInputHashCode != hashCode)
		{
			_preInputHashCode = hashCode;
			reset();
			// Skips the copy when the caller passes this handler's own list, which Clear would
			// otherwise empty before the loop reads it. Null entries are dropped so sort can read
			// every entry's fields.
			if (inputItemCharSupporterInfoList != _inputList) 
			{
				_inputList.Clear();
				foreach (ItemCharSupporterInfo iCSInfo in inputItemCharSupporterInfoList)
				{
					if (iCSInfo == null) continue;					
					_inputList.Add(iCSInfo);
				}
			}
		}
		
		_sortDelegate	=	sortDelegate;	
	}
	
	/// <summary>
	/// Makes the next display reload and reset, unless that call also passes 0.
	/// </summary>
	public	void resetHashCode()
	{
		_preInputHashCode = 0;
	}
	
	/// <summary>
	/// Restores defaults: dropdown closed, first sort method, and every category checked so the
	/// filter keeps everything.
	/// </summary>
	private	void reset()
	{
		_openedPopup = false;
		_sortIndex	 = 0;
		
		_checkChar 		= true;
		_checkSupporter = true;
		for (int i = 0 ; i < 8 ; i++)
		{
			_checkWeapon[i] = true;	
		}
			
		for (int i = 0 ; i < 3 ; i++)
		{
			_checkArmor[i] = true;	
		}

		for (int i = 0 ; i < 1 ; i++)
		{
			_checkBaoZang[i] = true;	
		}
		
		for (int i = 0 ; i < 4 ; i++)
		{
			_checkSuiPan[i] = true;	
		}
		
		for (int i = 0 ; i < 3 ; i++)
		{
			_checkJunXu[i] = true;	
		}
		
		for (int i = 0 ; i < 5 ; i++)
		{
			_checkRare[i] = true;	
		}
		
		for (int i = 0 ; i < 5 ; i++)
		{
			_checkStar[i] = true;	
		}
	}
	
	/// <summary>
	/// Builds _sortedList in two passes. The first keeps entries whose category, rarity and quality
	/// are all checked, in input order. The second reorders them in place with the comparer for the
	/// chosen SortMethod.
	/// </summary>
	private	void	sort()
	{		
		_sortedList.Clear();
		
		//filter
		foreach (ItemCharSupporterInfo iCSInfo in _inputList)
		{
			// An entry that is neither char nor supporter passes here, and one flagged as both is
			// dropped if either box is off.
			if (_filterMethod == FilterMethod.CANG_KU_JIANG_FU)
			{
				if (!_checkChar 	  && iCSInfo._isChar) 		continue;
				if (!_checkSupporter  && iCSInfo._isSupporter) 	continue;
			}	
			
			if (_filterMethod == FilterMethod.CANG_KU_WEAPON)
			{
				// Weapon mode drops non-items, non-weapons, and weapons whose type is not among
				// the eight in cmpArr, even when every box is checked.
				if (!iCSInfo._isItem) continue;
				if (iCSInfo.ItemData.itemInfo.itemSubClass != InvItemSubClass.WEAPON) continue;
				
				int		wpType 	= (int)iCSInfo.ItemData.itemInfo.weaponType;
				int 	cmpIdx	= -1;
				int[] 	cmpArr  = new int[]
				{
					(int)WeaponType.LSWORD, (int)WeaponType.SPEAR, (int)WeaponType.KNIFE, (int)WeaponType.WSWORD_2H,
					(int)WeaponType.CLAW_2H, (int)WeaponType.GUN_2H, (int)WeaponType.NSHOOT_2H, (int)WeaponType.WMALLET_2H
				};
				
				for (int i = 0 ; i < cmpArr.Length ; i++)
				{
					if (wpType == cmpArr[i])
					{
						cmpIdx = i;	
						break;	
					}
				}
				
				if (cmpIdx == -1 || !_checkWeapon[cmpIdx]) continue;
			}	
			
			if (_filterMethod == FilterMethod.CANG_KU_ARMOR)
			{
				if (!iCSInfo._isItem) continue;
				if (iCSInfo.ItemData.itemInfo.itemClass != InvItemClass.EQUIP) continue;
				
				InvItemSubClass[] 	cmpArr  = new InvItemSubClass[]
				{
					InvItemSubClass.HELMET, InvItemSubClass.BODY_ARMOR, InvItemSubClass.LEG_ARMOR
				};
				
				int 	cmpIdx	= -1;
				
				for (int i = 0 ; i < cmpArr.Length ; i++)
				{
					if (iCSInfo.ItemData.itemInfo.itemSubClass == cmpArr[i])
					{
						cmpIdx = i;	
						break;	
					}
				}
				
				// Here cmpIdx staying -1 keeps the entry, so equipment that is not a helmet, body
				// armor or leg armor passes.
				if (cmpIdx != -1 && !_checkArmor[cmpIdx]) continue;
			}
			
			if (_filterMethod == FilterMethod.CANG_KU_BAO_ZANG)
			{
				if (!iCSInfo._isItem) continue;
				
				// Maps the matched subclass position to a _checkBaoZang slot: SLOT_ITEM goes to
				// slot 0, and other items pass untested.
				int[] 					arrType =
				{
					0
				};

				InvItemSubClass[] 	cmpArr  = new InvItemSubClass[]
				{
					InvItemSubClass.SLOT_ITEM
				};
				
				int 	cmpIdx	= -1;
				
				for (int i = 0 ; i < cmpArr.Length ; i++)
				{
					if (iCSInfo.ItemData.itemInfo.itemSubClass == cmpArr[i])
					{
						cmpIdx = arrType[i];	
						break;	
					}
				}
			
				if (cmpIdx != -1 && !_checkBaoZang[cmpIdx]) continue;
			}	
			
			if (_filterMethod == FilterMethod.CANG_KU_SUI_PAN)
			{
				if (!iCSInfo._isItem) continue;
		
				InvItemSubClass[] 	cmpArr  = new InvItemSubClass[]
				{
					InvItemSubClass.MATERIAL_WEAPON, InvItemSubClass.MATERIAL_CHAR, 
					InvItemSubClass.MATERIAL_SUPPORTER, InvItemSubClass.MATERIAL_SLOT_ITEM
				};
				
				int 	cmpIdx	= -1;
				
				for (int i = 0 ; i < cmpArr.Length ; i++)
				{
					if (iCSInfo.ItemData.itemInfo.itemSubClass == cmpArr[i])
					{
						cmpIdx = i;	
						break;	
					}
				}
				
				// Items outside the four material subclasses pass; only a matched subclass with
				// its box off is dropped.
				if (cmpIdx != -1 && !_checkSuiPan[cmpIdx]) continue;
			}
			
			if (_filterMethod == FilterMethod.CANG_KU_JUN_XU)
			{
				if (!iCSInfo._isItem) continue;
		
				InvItemSubClass[] 	cmpArr  = new InvItemSubClass[]
				{
					InvItemSubClass.FOOD_HP, InvItemSubClass.FOOD_MP, InvItemSubClass.FOOD_REVIVE
				};
				
				int 	cmpIdx	= -1;
				
				for (int i = 0 ; i < cmpArr.Length ; i++)
				{
					if (iCSInfo.ItemData.itemInfo.itemSubClass == cmpArr[i])
					{
						cmpIdx = i;	
						break;	
					}
				}
				
				// As above, items outside the three food subclasses pass.
				if (cmpIdx != -1 && !_checkJunXu[cmpIdx]) continue;
			}
			
			// Rarity and quality checks run in every mode, after the category test. Rarities 4 and
			// 5 both read slot 4, so getRare() == 5 is kept only while _checkRare[4] is true.
			if (iCSInfo.canDisplayRare())
			{
				int  rareIdx   = iCSInfo.getRare();
				if (rareIdx == 5) rareIdx = 4;
				
				if (!_checkRare[rareIdx]) continue;
			}
			
			if (iCSInfo.canDisplayQuality())
			{
				int  qualityIdx   = iCSInfo.getQuality();
				
				// Quality indexes _checkStar directly, so quality 2 reads slot 2, the box that
				// shows three stars.
				if (!_checkStar[qualityIdx]) continue;
			}
			
			//pass, add to list
			_sortedList.Add(iCSInfo);
		}
		
		
		//sort
		SortMethod sortMethod = (SortMethod)_sortIndex;
		// Values 0 to 5 pick a comparer; any other value leaves the filtered input order
		// unchanged.
		switch (sortMethod)
		{
		case SortMethod.SORT_TYPE:
			ItemCharSupporterInfo.Sort(_sortedList, new ItemCharSupporterInfo.TypeComparer());
			break;
		case SortMethod.SORT_EQUIPED:
			ItemCharSupporterInfo.Sort(_sortedList, new ItemCharSupporterInfo.EquipedComparer());
			break;
		case SortMethod.SORT_QUALITY_H_L:
			ItemCharSupporterInfo.Sort(_sortedList, new ItemCharSupporterInfo.QualityDecendingComparer());
			break;
		case SortMethod.SORT_QUALITY_L_H:
			ItemCharSupporterInfo.Sort(_sortedList, new ItemCharSupporterInfo.QualityAscendingComparer());
			break;
		case SortMethod.SORT_LEVEL_H_L:
			ItemCharSupporterInfo.Sort(_sortedList, new ItemCharSupporterInfo.LevelDecendingComparer());
			break;
		case SortMethod.SORT_LEVEL_L_H:
			ItemCharSupporterInfo.Sort(_sortedList, new ItemCharSupporterInfo.LevelAscendingComparer());
			break;
		}
	}
	
	/// <summary>
	/// Receives the handler's own _sortedList rather than a copy made for the call.
	/// </summary>
	public	delegate	void SortDelegate(List<ItemCharSupporterInfo> sortedItemCharSupporterInfoList);
	
	/// <summary>
	/// Order must match the six dropdown label ids, because the chosen row index is cast straight
	/// to this enum.
	/// </summary>
	public	enum	SortMethod
	{
		SORT_TYPE,
		SORT_EQUIPED,
		SORT_QUALITY_H_L,
		SORT_QUALITY_L_H,
		SORT_LEVEL_H_L,
		SORT_LEVEL_L_H,
	};
	
	/// <summary>
	/// DEFAULT applies only the rarity and quality tests and draws no category boxes.
	/// </summary>
	public enum FilterMethod
	{
		DEFAULT,
		CANG_KU_JIANG_FU,
		CANG_KU_WEAPON,
		CANG_KU_ARMOR,
		CANG_KU_BAO_ZANG,
		CANG_KU_SUI_PAN,
		CANG_KU_JUN_XU,
	};
};
