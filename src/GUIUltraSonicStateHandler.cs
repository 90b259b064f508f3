/*
 * Runs a two-mode screen that listens for codes carried by sound and turns them into rewards. In
 * list mode it draws a scrollable grid of the fixed reward table built in init, and crosses out
 * every entry whose keycode string is already in Inventory.mainInstance.keycodeUsedArray. In
 * listen mode it mutes music and starts UltraSonic receiving after a short delay. Every received
 * code goes to OnReceivedUltrasonicCode, which completes a pending money exchange, builds a
 * multi-part share message into a stage popup, or redeems a table entry once and saves the game.
 * The money exchange is a coroutine driven by _sendingState, and leaveState undoes the listener
 * registration, delayed receive start and coroutine that enterState and changeMode set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen state that is also a popup handler, so the share-stage confirmation popup reports its
/// button press back through onPopupButtonPressed.
/// </summary>
public class GUIUltraSonicStateHandler : GUIStateHandler, PopupHandler {

   // 請求送錢
   private const int START_CODE = 1088;
   // 答收到錢
   private const int VERIFY_CODE = 1120;
 
   private List< GameItemmallData.Data> _itemmallDataList;
	
   // 標籤
   private GUIMain.GUIComponent _radUltrasonic;
   private GUIMain.GUIComponent _radUltrasonicList;

   // 群組
   private GUIMain.GUIComponentGroup _ultrasonicGroup;
   private GUIMain.GUIComponentGroup _ultrasonic3Group;
   private GUIMain.GUIComponentGroup _ultrasonic4Group;
   
   // 目前模式
   private Mode _selectedMode;
   
   // 神秘帳號訊號資料
   private List< UltrasonicKeycodeInfo> _keycodeInfoList;

   private GuiTextureFont _guiTextureFont;

   /// <summary>
   /// Recomputed on every grid draw as the content height minus the visible group height. It is the
   /// upper bound for the clamped scroll offset.
   /// </summary>
   private float _maxScrollY;
   /// <summary>
   /// Only y carries a value. It is copied from the group's scrolled offset before each scroll
   /// view, so outside scrolling drives the grid.
   /// </summary>
   private Vector3 _scrollPos = Vector3.zero;

   // 音樂與音效
   private bool EnableSoundEffect;
   private bool EnableBackGroundMusic;

   // 目前狀態
   private int _sendingState = 0; // 0:沒送 1:請求送 2:等待回應 3:對方已送結果 

   // 儲存訊號代碼
   private List<ulong> _ultrasonicReceiveData;
   // 錢的數量
   private int _receivedMoney = -1;
   
   private string _ultrasonic = string.Empty;
   
   public GUIUltraSonicStateHandler() {
   }
   
   // @Override
   public override void init() {
      GUIStateHandler.attachComponentTo<GUIShangChengStateHandler>(gameObject);
      // Digit font used to draw the 1-based cell numbers in the list grid.
      _guiTextureFont = GUIMainEventHandler.Instance.getGUITextureFont("fontCardNum");

      _ultrasonicGroup = GUIMain.Instance.getGUIComponentGroup("ultrasonic");
      _ultrasonic3Group = GUIMain.Instance.getGUIComponentGroup("ultrasonic3");
      _ultrasonic4Group = GUIMain.Instance.getGUIComponentGroup("ultrasonic4");

      _radUltrasonic = GUIMain.Instance.getGUIComponent(_ultrasonicGroup, "radUltrasonic");
      _radUltrasonicList = GUIMain.Instance.getGUIComponent(_ultrasonicGroup, "radUltrasonicList");
	  
      _ultrasonicReceiveData = new List<ulong>();
	  _keycodeInfoList = new List<UltrasonicKeycodeInfo>();
	  // Each entry gives its index (which also forms the keycode "UltrasonicCode"+index), type,
	  // info id, quantity, quality and the sound codes that redeem it. Any code in the array
	  // redeems the same entry. Building an item entry reads Inventory.mainInstance resources, so
	  // the inventory must be loaded before init runs.
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(1, "item", 4250, 1, 0,
		new int[] {89089, 87041, 81921, 82945, 73729, 87042, 88065, 66561, 90113, 87043}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(2, "cash", 0, 3000, 0,
		new int[] {89090, 87044, 66562, 69633, 88066, 75777, 87045, 84993, 90114, 87046}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(3, "cash", 0, 5000, 0,
		new int[] {89091, 87047, 72705, 73730, 87048, 75778, 88067, 70657, 90115, 87049}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(4, "item", 4205, 5, 0,
		new int[] {89092, 87050, 68609, 74753, 67585, 87051, 88068, 73731, 90116, 87052}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(5, "item", 4215, 5, 0,
		new int[] {89093, 87053, 68610, 72706, 87054, 80897, 88069, 81922, 90117, 87055}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(6, "item", 4250, 1, 0,
		new int[] {89094, 87056, 82946, 66563, 87057, 82947, 88070, 74754, 90118, 87058}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(7, "item", 4232, 1, 0,
		new int[] {89095, 87059, 69634, 70658, 87060, 88071, 66564, 68611, 90119, 87061}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(8, "item", 4208, 5, 0,
		new int[] {89096, 87062, 66565, 72707, 87063, 67586, 88072, 73732, 90120, 87064}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(9, "cash", 0, 3000, 0,
		new int[] {89097, 87065, 77825, 67587, 87066, 88073, 76801, 84994, 90121, 87067}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(10, "item", 4232, 1, 0,
		new int[] {89098, 87068, 66566, 68612, 87069, 88074, 66567, 79873, 90122, 87070}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(11, "item", 4175, 5, 0,
		new int[] {89099, 87071, 71681, 67588, 87072, 78849, 88075, 75779, 90123, 87073}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(12, "item", 4205, 5, 0,
		new int[] {89100, 87074, 78850, 72708, 87075, 75780, 88076, 68613, 90124, 87076}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(13, "cash", 0, 5000, 0,
		new int[] {89101, 87077, 75781, 81923, 88077, 72709, 87078, 83969, 90125, 87079}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(14, "item", 4250, 1, 0,
		new int[] {89102, 87080, 66568, 68614, 87081, 88078, 75782, 70659, 90126, 87082}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(15, "cash", 0, 3000, 0,
		new int[] {89103, 87083, 81924, 66569, 87084, 79874, 88079, 75783, 90127, 87085}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(16, "item", 4072, 1, 1,
		new int[] {89104, 87086, 81925, 70660, 84995, 87087, 88080, 79875, 90128, 87088}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(17, "item", 4206, 1, 0,
		new int[] {89105, 87089, 68615, 75784, 87090, 88081, 69635, 66570, 90129, 87091}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(18, "item", 4250, 1, 0,
		new int[] {89106, 87092, 84996, 82948, 87093, 68616, 88082, 66571, 90130, 87094}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(19, "item", 4250, 1, 0,
		new int[] {89107, 87095, 75785, 74755, 84997, 87096, 88083, 66572, 90131, 87097}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(20, "item", 4016, 1, 1,
		new int[] {89108, 87098, 78851, 69636, 87099, 88084, 68617, 84998, 90132, 87100}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(21, "item", 4121, 1, 1,
		new int[] {89109, 87101, 84999, 68618, 87102, 85000, 88085, 66573, 90133, 87103}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(22, "cash", 0, 5000, 0,
		new int[] {89110, 87104, 73733, 74756, 87105, 88086, 66574, 68619, 90134, 87106}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(23, "item", 4250, 1, 0,
		new int[] {89111, 87107, 82949, 73734, 87108, 75786, 88087, 66575, 90135, 87109}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(24, "item", 4232, 1, 0,
		new int[] {89112, 87110, 68620, 66576, 87111, 88088, 86017, 68621, 90136, 87112}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(25, "item", 4250, 1, 0,
		new int[] {89113, 87113, 75787, 81926, 68622, 87114, 88089, 77826, 90137, 87115}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(26, "item", 4102, 1, 1,
		new int[] {89114, 87116, 71682, 81927, 87117, 88090, 66577, 77827, 90138, 87118}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(27, "item", 4208, 5, 0,
		new int[] {89115, 87119, 81928, 70661, 87120, 66578, 88091, 69637, 90139, 87121}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(28, "item", 4047, 1, 1,
		new int[] {89116, 87122, 79876, 74757, 87123, 68623, 88092, 70662, 90140, 87124}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(29, "item", 4250, 1, 0,
		new int[] {89117, 87125, 81929, 66579, 73735, 87126, 88093, 69638, 90141, 87127}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(30, "cash", 0, 3000, 0,
		new int[] {89118, 87128, 79877, 77828, 87129, 75788, 88094, 66580, 90142, 87130}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(31, "item", 4250, 1, 0,
		new int[] {89119, 87131, 74758, 73736, 77829, 87132, 88095, 75789, 90143, 87133}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(32, "cash", 0, 10000, 0,
		new int[] {89120, 87134, 73737, 75790, 87135, 79878, 88096, 67589, 90144, 87136}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(33, "item", 4232, 1, 0,
		new int[] {89121, 87137, 70663, 73738, 87138, 76802, 88097, 79879, 90145, 87139}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(34, "item", 4206, 5, 0,
		new int[] {89122, 87140, 73739, 72710, 87141, 66581, 88098, 77830, 90146, 87142}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(35, "item", 4250, 1, 0,
		new int[] {89123, 87143, 79880, 71683, 87144, 68624, 88099, 66582, 90147, 87145}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(36, "item", 4215, 5, 0,
		new int[] {89124, 87146, 68625, 72711, 87147, 75791, 88100, 70664, 90148, 87148}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(37, "item", 4232, 5, 0,
		new int[] {89125, 87149, 75792, 72712, 87150, 66583, 88101, 74759, 90149, 87151}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(38, "item", 4250, 1, 0,
		new int[] {89126, 87152, 67590, 66584, 73740, 87153, 88102, 75793, 90150, 87154}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(39, "item", 4215, 5, 0,
		new int[] {89127, 87155, 70665, 82950, 87156, 73741, 88103, 81930, 90151, 87157}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(40, "item", 4250, 1, 0,
		new int[] {89128, 87158, 83970, 73742, 87159, 66585, 88104, 79881, 90152, 87160}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(41, "item", 4082, 1, 1,
		new int[] {89129, 87161, 79882, 75794, 87162, 66586, 88105, 68626, 90153, 87163}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(42, "item", 4236, 1, 0,
		new int[] {89130, 87164, 66587, 71684, 87165, 79883, 88106, 68627, 90154, 87166}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(43, "cash", 0, 5000, 0,
		new int[] {89131, 87167, 73743, 68628, 87168, 74760, 88107, 78852, 90155, 87169}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(44, "item", 4077, 1, 1,
		new int[] {89132, 87170, 85001, 77831, 73744, 87171, 88108, 68629, 90156, 87172}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(45, "item", 4067, 1, 1,
		new int[] {89133, 87173, 72713, 73745, 87174, 68630, 88109, 70666, 90157, 87175}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(46, "item", 4057, 1, 1,
		new int[] {89134, 87176, 74761, 85002, 73746, 87177, 88110, 83971, 90158, 87178}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(47, "item", 4250, 1, 0,
		new int[] {89135, 87179, 81931, 87180, 82951, 73747, 88111, 78853, 90159, 87181}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(48, "item", 4205, 5, 0,
		new int[] {89136, 87182, 83972, 73748, 87183, 81932, 88112, 68631, 90160, 87184}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(49, "item", 4250, 1, 0,
		new int[] {89137, 87185, 73749, 69639, 87186, 68632, 88113, 77832, 90161, 87187}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(50, "cash", 0, 10000, 0,
		new int[] {89138, 87188, 82952, 68633, 87189, 71685, 88114, 78854, 90162, 87190}));
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(51, "item", 4208, 5, 0,
		new int[] {89139, 87191, 81933, 78855, 87192, 68634, 88115, 67591, 90163, 87193}));
	  // Entries need not have equal code counts, because getKeycodeInfo scans each array to its
	  // own length.
	  _keycodeInfoList.Add(new UltrasonicKeycodeInfo(52, "item", 4250, 1, 0,
		new int[] {89140, 87194, 71686, 68635, 87195, 74762, 88116, 78856}));
	  // Marks the entries already redeemed in saved data, so the grid shows them crossed out on
	  // the first draw. It must run after every entry has been added.
	  updateKeycodeUsedState();
	  
      // Starts on the list. changeMode also sets group visibility and music, and stops any
      // receiver left running.
      changeMode(Mode.UltrasonicList);
   }      
   
   // @Override
   public override string getName() {
      return "Ultrasonic";
   }
   
   // @Override
   public override void enterState(EnterStateParam param) {
      // Subscribed on every entry and removed in leaveState, so the callback is attached only
      // while this screen is active.
      UltraSonic.addReceivedEvent(OnReceivedUltrasonicCode);
      
      // A string param picks the starting mode. Any other param, or null, keeps whichever mode was
      // last selected.
      if(param != null && param is EnterStateStringParam) {
         EnterStateStringParam enterStateParam = (EnterStateStringParam)param;
         if(enterStateParam._stringParam == "Ultrasonic") {
            changeMode(Mode.Ultrasonic);
         } else if(enterStateParam._stringParam == "UltrasonicList") {
            changeMode(Mode.UltrasonicList);
         }
      }
   }
   
   // @Override
   public override void leaveState() {
      // Drops a pending delayed start so that receiving cannot begin after leaving.
      CancelInvoke("startReceive");
      
      UltraSonic.removeReceivedEvent(OnReceivedUltrasonicCode);
      if(UltraSonic.isReceiving) {
         UltraSonic.stopReceive();
      }

      
      // Stopping by name works because doSendGetMoney starts the coroutine with the string
      // overload. Resetting _sendingState lets the next visit start a new exchange.
      StopCoroutine("requestSendGetMoney");
      _sendingState = 0;

      // 離開此GUI時，音樂回復成設定的值
      if(GUIMainEventHandler.Instance != null) {
         // Music is muted only in listen mode, so it goes back to the configured setting here.
         GUIMainEventHandler.Instance.playMusic(GameConfig.EnableBackgroundMusic);
      }
   }
   
   /// <summary>
   /// Only the share-stage popup is created with this handler, and its OK switches to the chapter
   /// screen and plays the stage sound. Every press returns true, including cancel.
   /// </summary>
   public bool onPopupButtonPressed(string popupId, PopupButtonType buttonType) { 
      if (popupId == "StartStage" && buttonType == PopupButtonType.OK) {
         GUIStateHandler newState = attachComponentTo<GUIZhengTaoChapterStateHandler>(gameObject);
         GUIMainEventHandler.Instance.updateState(newState, null);
         ToyManager.Instance.playSound(ToyManager.SoundEnum.StoryStage);
      }
      return true;
   }

   // @Override
   public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component) {
      // 取得GUI標籤事件
      string groupName = componentGroup._groupName;
      string buttonName = component._name;
      // Handled buttons return true. Anything unmatched falls through to false.
      if(groupName == "ultrasonic") {
         // 神秘帳號
         if(buttonName == "radUltrasonic") {
            // Reselecting the active tab is ignored, so receiving is not stopped and restarted.
            if(_selectedMode != Mode.Ultrasonic) {
               changeMode(Mode.Ultrasonic);
            }
            return true;
         } else if(buttonName == "radUltrasonicList") {   // 神秘帳號列表
            if(_selectedMode != Mode.UltrasonicList) {
               changeMode(Mode.UltrasonicList);
            }
            return true;
         } else if(buttonName == "btnClose") {   // 關閉
            // Close switches to the activity screen.
            GUIStateHandler newState = attachComponentTo<GUIActivityStateHandler>(gameObject);
            GUIMainEventHandler.Instance.updateState(newState, null);
            return true;
         }
	  } else if(groupName == "ultrasonic3") {
         // Presses during a running exchange are ignored inside doSendGetMoney.
         if(buttonName == "btnGetMoney") {
            // 送訊號
            doSendGetMoney();
            return true;
         }
      }
      
      return false;
   }
   
   // @Override
   public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component) {
      // 取得GUI標籤事件
      string groupName = componentGroup._groupName;
      string componentName = component._name;
      Rect rect = component._rect;

      // In the ultrasonic2 group the listener shows a still frame while idle and animates during
      // an exchange. Every component in this group is reported as drawn.
      if(groupName == "ultrasonic2") {
         if(componentName == "listener") {
            if(_sendingState == 0) {
               GUI.DrawTexture(rect, component._texture2DList[0]);
            } else {
               // Five-step loop every 1.4 s, 0.28 s per step, showing frames 2, 3, 4, 1, 2. For
               // example, Time.time 2.0 gives 2/1.4 = 1.43, so t = 0.43, which falls in the third
               // slot and shows texture 4.
               float t = (Time.time / 1.4f) % 1;
               
               Texture2D texture = null;
               if(t < 1.0f / 5) {
                  texture = component._texture2DList[2];
               } else if(t < 2.0f / 5) {
                  texture = component._texture2DList[3];
               } else if(t < 3.0f / 5) {
                  texture = component._texture2DList[4];
               } else if(t < 4.0f / 5) {
                  texture = component._texture2DList[1];
               } else {
                  texture = component._texture2DList[2];
               }
               
               // Draws the frame at its natural size, centred horizontally and aligned to the
               // bottom of the component rect.
               rect.x += (rect.width - texture.width) / 2;
               rect.y += rect.height - texture.height;
               rect.width = texture.width;
               rect.height = texture.height;
               GUI.DrawTexture(rect, texture);
            }
            return true;
         }
         return true;
      } else if(groupName == "ultrasonic3") {
         if(componentName == "listener") {

            // Same 1.4 s animation, but it always runs while the listen panel is visible, whatever
            // the sending state.
            float t = (Time.time / 1.4f) % 1;
               
            Texture2D texture = null;
            if(t < 1.0f / 5) {
               texture = component._texture2DList[2];
            } else if(t < 2.0f / 5) {
               texture = component._texture2DList[3];
            } else if(t < 3.0f / 5) {
               texture = component._texture2DList[4];
            } else if(t < 4.0f / 5) {
               texture = component._texture2DList[1];
            } else {
               texture = component._texture2DList[2];
            }

            rect.x += (rect.width - texture.width) / 2;
            rect.y += rect.height - texture.height;
            rect.width = texture.width;
            rect.height = texture.height;
            GUI.DrawTexture(rect, texture);
            return true;
         }
	  } else if(groupName == "ultrasonic4") {
         if(componentName == "icon") {
             // Fixed 9x6 grid of 96-pixel cells. With 52 entries, ceil(52/9) = 6, so showRows
             // stays 6 and the view is 864x576.
             int numCols = 9;
             int numRows = 6;
             int iconWidth = 96;
             int iconHeight = 96;
             int showRows = Mathf.Max(numRows, Mathf.CeilToInt(_keycodeInfoList.Count / (float)numCols));
             
            Rect viewRect = rect;
            viewRect.width = numCols * iconWidth;
            viewRect.height = showRows * iconHeight;
            
            // For example, a 400-pixel group gives _maxScrollY = 176, and the shared scroll offset
            // is clamped into 0..176 before drawing.
            _maxScrollY = viewRect.height - componentGroup._groupRect.height;
            componentGroup._listItemDetail._scrolledY = Mathf.Clamp(componentGroup._listItemDetail._scrolledY, 0.0f, _maxScrollY);
            
            _scrollPos.x = 0;
            _scrollPos.y = componentGroup._listItemDetail._scrolledY;
            _scrollPos = GUI.BeginScrollView(rect, _scrollPos, viewRect, true, true);
            
             // Cells are laid out row by row from the component rect. Only indices below the entry
             // count are drawn, so with 52 entries the last row shows 7 of its 9 cells.
             for(int rowIndex = 0; rowIndex < numRows; ++rowIndex) {
                for(int colIndex = 0; colIndex < numCols; ++colIndex) {
                   int cellIndex = rowIndex * numCols + colIndex;
                   if(cellIndex < _keycodeInfoList.Count) {
                      Rect bgRect = rect;
                      bgRect.x += (cellIndex % numCols) * iconWidth;
                      bgRect.y += (cellIndex / numCols) * iconHeight;
                      // The background is 92x94, leaving a small gap inside each 96-pixel cell.
                      bgRect.width = 92;
                      bgRect.height = 94;
                      GUI.DrawTexture(bgRect, component._texture2DList[0]);
                      
                      Rect txtRect = bgRect;
                      txtRect.x -= 3;
                      txtRect.y += 35;
                      txtRect.height = 26;
                      // The label is the cell index plus one, drawn over the middle band of the
                      // background.
                      _guiTextureFont.drawString(txtRect, (cellIndex + 1).ToString(), 1.0f, 1.0f, TextAnchor.MiddleCenter);

                      // Redeemed entries get the cross texture at a fixed offset, drawn at its own
                      // size.
                      if(_keycodeInfoList[cellIndex]._keycodeUsed) {
                     
                        Rect crossRect = bgRect;
                        crossRect.x += 23;
                        crossRect.y += 25; 
                        crossRect.width = component._texture2DList[4].width;
                        crossRect.height = component._texture2DList[4].height;
                        GUI.DrawTexture(crossRect, component._texture2DList[4]);
                     }
                  }
               }
            }
            
            GUI.EndScrollView();
         
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Single receive callback for both modes. While waiting for a money reply, any code of the
   /// 25-bit length is taken as the amount. Otherwise table codes redeem an entry once, and
   /// unmatched 12-bit codes feed the share message.
   /// </summary>
   public void OnReceivedUltrasonicCode(ulong code, int len, int version) {
      if(_sendingState == 2 && len == (int)UltraSonicAndroid.CodeLen.Code25Bit) {
         // 收到回傳的金錢
         _sendingState = 3;
         _receivedMoney = (int)code;
         return;
      }

      PopupInfo popupInfo = null;
      // Every table code is above 4095, so the values 4080–4095 never match an entry and always
      // reach the share-message branch.
      UltrasonicKeycodeInfo keycodeInfo = getKeycodeInfo((int)code);
      if(keycodeInfo == null) {
         // Unmatched codes of any other length only show popup 104 followed by the raw number.
         if(len == (int)UltraSonicAndroid.CodeLen.Code12Bit) {
            if(code >= 4080 && code < 4095) {
               // 編碼4080-4094
               _ultrasonicReceiveData.Clear();
               _ultrasonicReceiveData.Add(code);
            } else if(code == 4095) {
               // 編碼4095
               if(_ultrasonicReceiveData.Count >= 4 && _ultrasonicReceiveData[0] == 4080) {
                  int charInfoId = (int)(_ultrasonicReceiveData[1] + 1000);
                  int itemInfoId = (int)(_ultrasonicReceiveData[2] + 4000);
                  int charLevel = (int)(_ultrasonicReceiveData[3] >> 6);
                  int itemLevel = (int)(_ultrasonicReceiveData[3] & 0x003F);
                  
                  // Both ids must exist in the loaded resources. Otherwise error popup 214 is
                  // shown and nothing is stored.
                  if(Inventory.mainInstance.charInfoRes.getCharInfo(charInfoId) != null
                        && Inventory.mainInstance.invItemInfoRes.getItemInfo(itemInfoId) != null) {
                     // Levels are clamped only after validation: character to 1..60 and item to
                     // 0..59, so a raw character level of 0 becomes 1.
                     charLevel = Mathf.Clamp(charLevel, 1, 60);
                     itemLevel = Mathf.Clamp(itemLevel, 0, 59);
                     
                     Inventory.mainInstance.shareCharInfoId = charInfoId;
                     Inventory.mainInstance.shareItemInfoId = itemInfoId;
                     Inventory.mainInstance.shareCharLevel = charLevel;
                     Inventory.mainInstance.shareItemModLevel = itemLevel;
                     
                     // The first try-use template flagged for sharing supplies the unique id. If
                     // none is flagged, the previous value stays.
                     foreach(StageTryUseInfoRes.TryUseData tryUseData in Inventory.mainInstance.stageInfoRes.stageTryUseInfoRes.tryUseDataArray) {
                        if(tryUseData.isShareUseTemplate) {
                           Inventory.mainInstance.tryUseCharUniqueId = tryUseData.uniqueId;
                           break;
                        }
                     }
                     
                     // Passing this as the handler routes the OK press to onPopupButtonPressed,
                     // which opens the chapter screen.
                     popupInfo = PopupInfo.Create(this, "StartStage", TextResLang.get(GameConfig.TextResGroupEnum.Popup, 213), PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.CANCEL, 2.0f); 
                     GUIPopupStateHandler.Instance.addPopup(popupInfo);
                  } else {
                     popupInfo = PopupInfo.Create(null, "Error", TextResLang.get(GameConfig.TextResGroupEnum.Popup, 214), PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 2.0f); 
                     GUIPopupStateHandler.Instance.addPopup(popupInfo);
                  }
               }
               // Cleared after any 4095, valid or not, so the next message needs a fresh start
               // code.
               _ultrasonicReceiveData.Clear();
            } else {
               // Payload codes are appended even when no start marker came first. Such data is
               // dropped at 4095 because index 0 is not 4080.
               _ultrasonicReceiveData.Add(code);
            }
         } else {
            popupInfo = PopupInfo.Create(null, "UltrasonicCode", TextResLang.get(GameConfig.TextResGroupEnum.Popup, 104) + ": " + code, PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 2.0f); 
            GUIPopupStateHandler.Instance.addPopup(popupInfo);
         }
         return;
      }
      
      // Each entry can be redeemed only once. The check uses the entry's keycode string, not the
      // raw sound code, so once any of an entry's codes has been used, all of them are refused.
      if(Inventory.mainInstance.keycodeUsedArray.Count != 0) {
         for(int i = 0; i < Inventory.mainInstance.keycodeUsedArray.Count; ++i) {
            if(Inventory.mainInstance.keycodeUsedArray[i] == keycodeInfo._keycode) {
               // Refusal shows popup 105 and returns before any reward is granted or saved.
               popupInfo = PopupInfo.Create(null, "UltrasonicError", TextResLang.get(GameConfig.TextResGroupEnum.Popup, 105), PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 2.0f); 
               GUIPopupStateHandler.Instance.addPopup(popupInfo);
               return;
            }
         }
      }

      // Types other than these grant nothing but are still marked as used below.
      if(keycodeInfo._type == "cash") {
         // 錢直接增加。
         Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.CASH, keycodeInfo._qty);
      } else if(keycodeInfo._type == "goldcoin") {
         // 龍玉
         Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.GOLDCOIN, keycodeInfo._qty);
      } else if(keycodeInfo._type == "item" || keycodeInfo._type == "char" || keycodeInfo._type == "supporter") {
         OfflineManager.Instance.addItemCharSupporter(keycodeInfo._type, keycodeInfo._itemOrCharInfoId, keycodeInfo._quality, keycodeInfo._qty);
      }
      
      // Marks the entry used in memory and in saved data, with a parallel count of 1, then saves
      // at once so the redemption survives a restart.
      keycodeInfo._keycodeUsed = true;
      Inventory.mainInstance.keycodeUsedArray.Add(keycodeInfo._keycode);
      Inventory.mainInstance.keycodeUsedCountArray.Add(1);

      Inventory.mainInstance.saveGame();

      // Popup 51 is formatted with the reward name and quantity. For any other type, tips stays
      // empty.
      string tips = string.Empty;
      if(keycodeInfo._type == "cash") {
         tips = string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51),
            TextResLang.get(GameConfig.TextResGroupEnum.Attribute, 8), keycodeInfo._qty);
      } else if(keycodeInfo._type == "item") {
         // Item, char and supporter names are looked up again here by info id to fill the popup
         // text.
         InvItemInfo itemInfo = Inventory.mainInstance.invItemInfoRes.getItemInfo(keycodeInfo._itemOrCharInfoId);
         tips = string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51),
            TextResLang.get(GameConfig.TextResGroupEnum.Item, itemInfo.itemNameId), keycodeInfo._qty);
      } else if(keycodeInfo._type == "char") {
         CharInfo charInfo = Inventory.mainInstance.charInfoRes.getCharInfo(keycodeInfo._itemOrCharInfoId);
         tips = string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51),
            TextResLang.get(GameConfig.TextResGroupEnum.Char, charInfo.charNickNameId), keycodeInfo._qty);
      } else if(keycodeInfo._type == "supporter") {
         SupporterInfo supporterInfo = Inventory.mainInstance.supporterInfoRes.getSupporterInfo(keycodeInfo._itemOrCharInfoId);
         tips = string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51),
            TextResLang.get(GameConfig.TextResGroupEnum.Char, supporterInfo.charNickNameId), keycodeInfo._qty);
      }
      popupInfo = PopupInfo.Create(null, "UltrasonicCode", tips, PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 2.0f); 
      GUIPopupStateHandler.Instance.addPopup(popupInfo);

      // Refreshes the grid flags. This entry is already flagged above, so the call mainly resyncs
      // the others from saved data.
      updateKeycodeUsedState();
   }
   
   /// <summary>
   /// Linear scan over every entry and each of its codes. The caller casts the ulong code to int
   /// first. Returns null when no entry holds the code.
   /// </summary>
   private UltrasonicKeycodeInfo getKeycodeInfo(int code) {
      foreach(UltrasonicKeycodeInfo keycodeInfo in _keycodeInfoList) {
         foreach(int sonicCode in keycodeInfo._sonicCodeList) {
            if(sonicCode == code) {
               return keycodeInfo;
            }   
         }
      }
      return null;
   }
   
   /// <summary>
   /// Leaving listen mode stops the receiver and cancels any pending delayed start before the new
   /// mode is applied.
   /// </summary>
   private void changeMode(Mode mode) {
      if(_selectedMode == Mode.Ultrasonic) {
         if(UltraSonic.isReceiving) {
            UltraSonic.stopReceive();
         }

         CancelInvoke("startReceive");
      }
      
      _selectedMode = mode;
      // Only the panel for the active mode is shown, and likewise only the selected tab component
      // is visible.
      _ultrasonic3Group._visible = _selectedMode == Mode.Ultrasonic;
      _ultrasonic4Group._visible = _selectedMode == Mode.UltrasonicList;
      
      _radUltrasonic._visible = _selectedMode == Mode.Ultrasonic;
      _radUltrasonicList._visible = _selectedMode == Mode.UltrasonicList;

      switch(_selectedMode) {
         case Mode.Ultrasonic: {
            if(GUIMainEventHandler.Instance != null) {
               GUIMainEventHandler.Instance.playMusic(false);
            }
            
            // Receiving starts half a second after the switch. changeMode or leaveState cancels it
            // if it has not run yet.
            Invoke("startReceive", 0.5f);
            
            // Keeps the tab selection in step when the mode is changed from code rather than from
            // a click.
            GUIMain.Instance.selectGUIComponent(_ultrasonicGroup, "radUltrasonic");
            break;
         }
         case Mode.UltrasonicList: {
			if(GUIMainEventHandler.Instance != null) {
               GUIMainEventHandler.Instance.playMusic(GameConfig.EnableBackgroundMusic);
            }
            
            GUIMain.Instance.selectGUIComponent(_ultrasonicGroup, "radUltrasonicList");
            break;
         }
      }
   }
   
   /// <summary>
   /// The guard stops repeated delayed calls from restarting a receiver that is already running.
   /// </summary>
   private void startReceive() {
      if(!UltraSonic.isReceiving) {
         UltraSonic.startReceive();
      }
   }
   
   /// <summary>
   /// Only ever sets flags to true; nothing here clears one. The cost is entries times used
   /// keycodes.
   /// </summary>
   private void updateKeycodeUsedState() {
      foreach(UltrasonicKeycodeInfo keycodeInfo in _keycodeInfoList) {
         foreach(string usedKeycode in Inventory.mainInstance.keycodeUsedArray) {
            if(usedKeycode == keycodeInfo._keycode) {
               keycodeInfo._keycodeUsed = true;
               break;
            }
         }
      }
   }

   /// <summary>
   /// Ignores presses while an exchange is running. State 1 blocks re-entry until the coroutine
   /// sets state 2.
   /// </summary>
   private void doSendGetMoney() {
      if(_sendingState != 0) {
         return;
      }
      _sendingState = 1;
      StartCoroutine("requestSendGetMoney");
   }

   /// <summary>
   /// Runs request, listen, wait, credit, confirm. State 2 is the value OnReceivedUltrasonicCode
   /// checks before treating a 25-bit code as the reply.
   /// </summary>
   private IEnumerator requestSendGetMoney() {

      // 向對方請求要數字
      UltraSonic.send(START_CODE);
      _sendingState = 2;
      _receivedMoney = 0;

      float curTime = Time.time;
      // 等請求傳送後0.48秒才開始等待接收訊號
      Invoke("startReceive", 0.48f);
      yield return new WaitForSeconds(0.48f);

      // 最多等4秒，讓對方回應。
      float maxWaitTime = 4;
      // Polls once per frame for up to 4 s after the initial 0.48 s, and stops early when the
      // callback sets state 3.
      while(maxWaitTime > 0 && _sendingState == 2) {
         yield return 0;
         maxWaitTime -= Time.deltaTime;
      }
      // 在收到回應訊號時，_sendingState變成3.及送答收到錢的訊號
      if(_sendingState == 3 && _receivedMoney > 0) {
         // The reply value is credited as cash and saved before the confirmation is sent.
         Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.CASH, _receivedMoney);
         
         Inventory.mainInstance.saveGame();

         string tips = string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51),
                     TextResLang.get(GameConfig.TextResGroupEnum.Attribute, 8), _receivedMoney);

         PopupInfo popupInfo = PopupInfo.Create(null, "getMoney", tips, PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 2.0f); 
         GUIPopupStateHandler.Instance.addPopup(popupInfo);

         // Waits after showing the popup, then sends the confirmation and listens again 0.48 s
         // later.
         yield return new WaitForSeconds(0.5f);

         UltraSonic.send(VERIFY_CODE);
         Invoke("startReceive", 0.48f);
      }
      // Reset whether the exchange succeeded or timed out, which re-enables the send button.
      _sendingState = 0;
      _receivedMoney = 0;
   }
   
   /// <summary>
   /// One row of the reward table. _keycode is the string stored in saved data to mark the row
   /// redeemed.
   /// </summary>
   public class UltrasonicKeycodeInfo {
      private const string KEY_CODE_PREFIX = "UltrasonicCode";
      
      public int _index;
      /// <summary>
      /// OnReceivedUltrasonicCode also acts on "goldcoin" and "supporter" values of this field.
      /// </summary>
      public string _type; // "item", "cash", "char"
      public int _itemOrCharInfoId;
      public int _qty;
      public int _quality;
      public int[] _sonicCodeList;

      public string _keycode;
      public bool _keycodeUsed;

      public ItemCharSupporterInfo _itemCharSupporterInfo;
      
      public UltrasonicKeycodeInfo(int index, string type, int itemOrCharInfoId, int qty, int quality, int[] sonicCodeList) {
         _index = index;
         _type = type;
         _itemOrCharInfoId = itemOrCharInfoId;
         _qty = qty;
         _quality = quality;
         _sonicCodeList = sonicCodeList;
         
         // For example, index 7 gives "UltrasonicCode7", and every code of that row maps to this
         // one string.
         _keycode = KEY_CODE_PREFIX + index;
         _keycodeUsed = false;
         
         // Prebuilds display data for item, char and supporter rows from inventory resources. Cash
         // and other types leave _itemCharSupporterInfo null.
         if(_type == "item") {
            InvItemInfo invItemInfo = Inventory.mainInstance.invItemInfoRes.getItemInfo(_itemOrCharInfoId);
            InvItemData itemData = InvItemData.createItemData(invItemInfo, _qty, _quality);
              
            _itemCharSupporterInfo = new ItemCharSupporterInfo();
            _itemCharSupporterInfo.ItemData = itemData;
         } else if (_type == "char") {
            CharInfo charInfo = Inventory.mainInstance.charInfoRes.getCharInfo(_itemOrCharInfoId);
            CharAttrib charData = CharAttrib.createCharAttrib(charInfo, _quality);
            
            _itemCharSupporterInfo = new ItemCharSupporterInfo();
            _itemCharSupporterInfo.CharAttrib = charData;
         } else if (_type == "supporter") {
             SupporterInfo supporterInfo = Inventory.mainInstance.supporterInfoRes.getSupporterInfo(itemOrCharInfoId);
             SupporterAttrib supporterData = SupporterAttrib.createSupporterAttrib(supporterInfo, _quality);
            
             _itemCharSupporterInfo = new ItemCharSupporterInfo();
             _itemCharSupporterInfo.SupporterAttrib = supporterData;
         }
      }
   }

   /// <summary>
   /// Its default value is Ultrasonic because it is the first member.
   /// </summary>
   private enum Mode
   {
      Ultrasonic,    // 神秘帳號
      UltrasonicList  // 神秘帳號列表
   } // end Mode
}
