/*
 * Runs the gacha screen: Start finds its child popups and phone objects, waits until Show has been
 * called, loads fee data, pins the phones down and may start the tutorial. Tapping a phone selects
 * it and opens the popup for its tier. Buying goes through ConfirmGacha and back into
 * PerformClickGacha with confirmed set, which charges the header balance, locks the phones and
 * starts PlayGacha. PlayGacha runs ApiRequest alongside itself and waits first on _isDoneRequest,
 * then on _isPlayingCutScene, before egg drop and results. The header back action is parked in
 * _prevBackAction and restored on deselect or reset.
 */
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GachaPanel : PanelBase {

  #region serialized
  /// <summary>
  /// Hidden when a draw starts in PlayGacha and shown again by ResetScene.
  /// </summary>
  public GameObject socialFeedPlaceHolder;
  #endregion

  #region private

  /// <summary>
  /// Every phone loop runs indexes 0 to 3, so _objectPhones must hold at least four entries; index
  /// 3 is treated as the gem machine.
  /// </summary>
  private int _phoneCount = 4;
  private GameObject _commonDimBG;
  private GameObject _zoomAnimation;

  private List<ObjectPhone> _objectPhones;
  private CheapGachaPopup _cheapGachaPopup;
  private NepGachaPopup _nepGachaPopup;
  private GemGachaPopup _gemGachaPopup;
  private CutScenePlayer _cutScenePlayer;
  private ResultScene _resultScene;
  private EggDrop _eggDrop;
  private GemVendingMachine _vendingMachine;

  private bool _isSceneManagerLoaded;

  private GatcharProduct _gatcharProduct;

  private List<GatcharResult> _gachaResultList;

  /// <summary>
  /// Holds a string routing target ("cheap", "nep" or "gem") that ProcessParameter consumes once
  /// and then clears.
  /// </summary>
  private object _param;
  /// <summary>
  /// Cleared while the tutorial runs and set again by its finish event; OnBackButtonPressed does
  /// nothing while this is false.
  /// </summary>
  private bool _enableExit = true;

  /// <summary>
  /// Counts OnCompletePinDown callbacks; it is reset to zero when it reaches 3 and ProcessParameter
  /// runs.
  /// </summary>
  private int _countPinDown = 0;

  /// <summary>
  /// Set true before an animation starts; cleared when PlayCutScene or PlayVendingMachine finishes,
  /// or by SkipCutScene once the request is done. PlayGacha polls it.
  /// </summary>
  bool _isPlayingCutScene = false;

  /// <summary>
  /// Set by ApiRequest right after the draw response, before its fee refresh, so PlayGacha does not
  /// wait for that refresh.
  /// </summary>
  bool _isDoneRequest = false;
  /// <summary>
  /// Set by SkipCutScene and cleared by ResetScene; it skips the egg drop and is passed on to the
  /// result scene.
  /// </summary>
  bool _isSkipped = false;

  /// <summary>
  /// The header back action that was active before this panel replaced it; null when nothing is
  /// saved.
  /// </summary>
  private Action _prevBackAction;

  /// <summary>
  /// Index of the phone whose popup is open, or -1. ApiRequest uses it to refresh that phone, and
  /// the repeat-purchase and mileage logic in PlayGacha read it.
  /// </summary>
  private int _lastSelectedPhone = -1;

  /// <summary>
  /// Computed in ApiRequest before each draw request and passed to the result scene only for phone
  /// 2.
  /// </summary>
  private int _remainConfirmMileage;
  #endregion

  #region unity

  // Use this for initialization
  IEnumerator Start() {

    // Both lookups are paths from the scene root rather than from this panel.
    _commonDimBG = transform.root.FindChild("Camera/Anchor/Popup/CommonDimBG").gameObject;
    _zoomAnimation = transform.root.FindChild ("Camera/Anchor/Background/ZoomAnimation").gameObject;

    _cheapGachaPopup = transform.FindChild("CheapGachaPopup").GetComponent<CheapGachaPopup>();
    _nepGachaPopup = transform.FindChild("NepGachaPopup").GetComponent<NepGachaPopup>();
    _gemGachaPopup = transform.FindChild("GemGachaPopup").GetComponent<GemGachaPopup>();
    _cutScenePlayer = transform.FindChild("CutScene").GetComponent<CutScenePlayer>();
    _resultScene = transform.FindChild("ResultScene").GetComponent<ResultScene>();
    _eggDrop = transform.FindChild("EggDrop").GetComponent<EggDrop>();

    _objectPhones = new List<ObjectPhone>();
    // The phone order, and so the meaning of each index, follows the order GetComponentsInChildren
    // returns.
    foreach (ObjectPhone op in transform.GetComponentsInChildren<ObjectPhone>()) {
      _objectPhones.Add(op);
    }

    _vendingMachine = _objectPhones[3].GetComponent<GemVendingMachine>();

    Debug.Log(_objectPhones.Count);

    // The dim layer stays up until the fee request returns, whatever its outcome.
    _commonDimBG.SetActive(true);

    // Show sets _isSceneManagerLoaded, so nothing below runs until the panel has been shown.
    while (SceneManager == null || !_isSceneManagerLoaded)
      yield return null;

    global::SceneManager.Instance.Popup("LoadingPopup").Show(null, null);
    // _gatcharProduct is only assigned inside this callback; if the request yields nothing it
    // stays null and the branch below ends Start.
    yield return StartCoroutine(ApiRequestFactory
        .GetGachaFee()
        .Send<GatcharProduct>(
          r => _gatcharProduct = r
        )
    );

    if( _gatcharProduct == null ) {
      SceneManager.Popup("LoadingPopup").Hide();
      _commonDimBG.GetComponent<CommonDimBG>().Hide ();
      yield break;
    }

    // Only the first three phones get a fee label; phone 3 is the gem machine.
    _objectPhones[0].SetGachaFee();
    _objectPhones[1].SetGachaFee();
    _objectPhones[2].SetGachaFee();

    SetTuneGachaPanel();
    SceneManager.Popup("LoadingPopup").Hide();

    _commonDimBG.GetComponent<CommonDimBG> ().Hide ();
    // Enabling both tweens starts the background zoom.
    _zoomAnimation.GetComponent<TweenScale> ().enabled = true;
    _zoomAnimation.GetComponent<TweenPosition> ().enabled = true;

    // Each phone reports to OnCompletePinDown, whose third report runs ProcessParameter to open
    // any popup requested through Show.
    _objectPhones.ForEach(obj => {
      obj.onCompletePinDown = OnCompletePinDown;
      obj.PinDown();
    });

    var player = SessionUtil.FindPlayer();
    // During the gacha tutorial the achievement popup is paused, the header buttons and counters
    // are hidden, and back is blocked until the tutorial raises its finish event.
    if( player != null && player.tutorialStatus == TutorialStatus.GATCHAR ) {
      if( this.SceneManager.AchievementPopup != null ) {
        this.SceneManager.AchievementPopup.Pause();
      }
      HeaderOptions.GachaVisible = false;
      HeaderOptions.NepVisible = false;
      HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.NONE;
      HeaderOptions.TuneVisible = false;
      HeaderOptions.EssenceVisible = false;

      GameObject tutorial02 = Resources.Load<GameObject>("Tutorial/Tutorial_02_Gacha");

      var tutorial = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, tutorial02).GetComponent<Tutorial_02_Gacha>();
      tutorial.OnClickTutorialBanner1 += this.OnClickTutorialBanner1;
      tutorial.OnClickTutorialBanner2 += this.OnClickTutorialBanner2;
      _enableExit = false;
      tutorial.OnFinishTutorial += (object sender, System.EventArgs e) => {
        _enableExit = true;
      };
      tutorial.Play();
    }

    this.SceneManager.onCloseSmartAdviceGameObject = this.OnCloseSmartAdviceGameObject;
    // When smart advice is shown on entry, the Show parameter is dropped;
    // OnCloseSmartAdviceGameObject can supply a new one later.
    if( this.SceneManager.SmartAdviceOnEnter() ) {
      _param = null;
    }
  }
  #endregion

  #region public override
  /// <summary>
  /// Stores the first argument as the routing target and releases the wait in Start.
  /// </summary>
  public override void Show(params object[] param) {
    if(param.Length > 0) {
      _param = param[0];
    }

    _isSceneManagerLoaded = true;
    base.Show(param);

  }
  #endregion

  #region public

  /// <summary>
  /// Checks the normal gacha price before opening the cheap popup. The warning key depends on the
  /// price currency and stays empty for any other type.
  /// </summary>
  public void OnClickPhone1() {
    var player = SessionUtil.FindPlayer();

    if(_gatcharProduct.normalGatchars.NoMoney(player)) {
      string message = string.Empty;
      switch(_gatcharProduct.normalGatchars.priceMoneyType) {
        case MoneyType.GATCHAR_POINT:
          message = "NOT_ENOUGH_GACHA";
          break;
        case MoneyType.NEP:
          message = "NOT_ENOUGH_NEP";
          break;
        case MoneyType.TUNE:
          message = "NOT_ENOUGH_TUNE";
          break;
        case MoneyType.ESSENCE:
          message = "NOT_ENOUGH_ESSENCE";
          break;
      }
      SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, message);
      return;
    }
    SetTuneGachaPanel();
    OnClickPhone(0);
  }

  /// <summary>
  /// Passes the player's gacha points and the normal product so the cheap popup can set its
  /// buttons.
  /// </summary>
  private void SetTuneGachaPanel() {
    var player = SessionUtil.FindPlayer();
    _cheapGachaPopup.SetButton(player.gatcharPoint, _gatcharProduct.normalGatchars);
  }

  /// <summary>
  /// Copies the player's free flag and phone 3's timer into the second gem product, if there are at
  /// least two, before the gem popup reads them.
  /// </summary>
  private void SetGemGachaPanel() {
    var player = SessionUtil.FindPlayer();

    if(_gatcharProduct.gemGatchars.Count > 1) {
      _gatcharProduct.gemGatchars[1].free = player.freeGemGatchar == 1;
      _gatcharProduct.gemGatchars[1].remainFreeTime = _objectPhones[3].freeTimer.leftSeconds;
      _gatcharProduct.gemGatchars[1].remainFreeTimeLastUpdated = _objectPhones[3].freeTimer.timeLastUpdated;
    }
    _gemGachaPopup.SetButton(player.gatcharPoint, _gatcharProduct);
  }

  public void OnClickPhone2() {
    OnClickPhone(1);
  }

  public void OnClickPhone3() {
    OnClickPhone(2);
  }

  /// <summary>
  /// Shows a not-open notice and does not select phone 3; ProcessParameter and the repeat-purchase
  /// callback also end up here for the gem machine.
  /// </summary>
  public void OnClickPhone4() {
    SceneManager.Popup("CommonPopup").Show(
        CommonPopup.ButtonType.OK,
        Localization.Localize("GEM_GACHA_NOT_OPEN_POPUP")
    );
  }

  /// <summary>
  /// Toggles a phone. Selecting an already selected phone closes popups, deselects it, pins the
  /// others down and restores the saved back action. Otherwise it checks inventory space, opens the
  /// popup for that tier, selects the phone, pins the others up and installs DeselectPhone as the
  /// header back action.
  /// </summary>
  private void OnClickPhone(int no) {
    bool selected = _objectPhones[no].Selected;

    if(selected) {
      _lastSelectedPhone = -1;

      HideObjects();
      for (int i = 0; i < _phoneCount; i++) {
        if(i == no) {
          _objectPhones[i].DeselectPhone();
        } else {
          _objectPhones[i].PinDown();
        }
      }
      this.SceneManager.HeaderPanel.BackAction = this._prevBackAction;
      this._prevBackAction = null;
    }
    else {
      _lastSelectedPhone = no;

      // Phones 0 to 2 give monsters and phone 3 gives gems, so each checks its own inventory; a
      // true result aborts selection, and the lambda leads to the matching scene.
      if (no < 3) {
        if (InventoryData.CheckMonsterInventoryFull(() => 
            this.SceneManager.GoToScene("inventory", null))) {
          return;
        }
      } else if (InventoryData.CheckGemInventoryFull(false,
            () => this.SceneManager.GoToScene("gem", null))) {
        return;
      }

      var player = SessionUtil.FindPlayer();
      switch(no) {
        case 0:
          _cheapGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(true);
          break;
        case 1:
          // Copies the free flag and this phone's timer into the first product so the popup can
          // show a free draw and its countdown.
          if(_gatcharProduct.betterGatchars.Count > 0) {
            _gatcharProduct.betterGatchars[0].free = player.freeBestGatchar == 1;
            _gatcharProduct.betterGatchars[0].remainFreeTime = _objectPhones[1].freeTimer.leftSeconds;
            _gatcharProduct.betterGatchars[0].remainFreeTimeLastUpdated = _objectPhones[1].freeTimer.timeLastUpdated;
          }
          _nepGachaPopup.SetProducts(_gatcharProduct.betterGatchars);
          _nepGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(true);
          break;
        case 2:
          if (_gatcharProduct.bestGatchars.Count > 0) {
            _gatcharProduct.bestGatchars[0].free = player.freePremiumGatchar == 1;
            _gatcharProduct.bestGatchars[0].remainFreeTime = _objectPhones[2].freeTimer.leftSeconds;
            _gatcharProduct.bestGatchars[0].remainFreeTimeLastUpdated = _objectPhones[2].freeTimer.timeLastUpdated;
          }
          // The best tier reuses the same popup as the better tier, with a different product list.
          _nepGachaPopup.SetProducts(_gatcharProduct.bestGatchars);
          _nepGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(true);
          break;
        case 3:
          SetGemGachaPanel();
          _gemGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(false);
          break;
        default:
          throw new Exception("?");
      }

      for (int i = 0; i < _phoneCount; i++) {
        if (i == no) {
          _objectPhones[i].SelectPhone();
        } else {
          _objectPhones[i].PinUp();
        }
      }

      // Saving the current back action lets deselect or purchase put it back.
      _prevBackAction = this.SceneManager.HeaderPanel.BackAction;
      this.SceneManager.HeaderPanel.BackAction = new Action(this.DeselectPhone);
    }
  }

  /// <summary>
  /// Finds the first selected phone and runs OnClickPhone on it, which takes the deselect branch.
  /// </summary>
  public void DeselectPhone() {
    _lastSelectedPhone = -1;
    for (int i = 0; i < _phoneCount; i++) {
      if (_objectPhones[i].Selected) {
        OnClickPhone(i);
        break;
      }
    }
  }

  /// <summary>
  /// Passes confirmed as false, so every click goes through ConfirmGacha first.
  /// </summary>
  public void OnClickGacha(object obj) {
    PerformClickGacha(obj);
  }

  /// <summary>
  /// Accepts a Product, a GemPurchaseForm or a boxed int count. Free products skip the question. A
  /// shortfall in gacha points shows a notice, while NEP or TUNE shortfalls open the charge-money
  /// popup. If the funds are there, an OK/Cancel popup calls PerformClickGacha with confirmed set.
  /// A Product in any other currency matches no branch and nothing happens.
  /// </summary>
  public void ConfirmGacha(object obj) {
    var player = SessionUtil.FindPlayer();

    if(obj is Product) {
      var product = obj as Product;

      // free인 상품이면 묻지 않는다.
      if(product.free) {
        PerformClickGacha(obj, true);
        return;
      }

      // 탁탁메달 부족
      if(product.priceMoneyType == MoneyType.GATCHAR_POINT && !player.HasMoney(product.priceMoneyType, product.price)) {
        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NOT_ENOUGH_GACHA");
        return;
      }
      // 일반 탁탁 부족
      else if(product.priceMoneyType == MoneyType.NEP && !player.HasMoney(product.priceMoneyType, product.price)) {
        SceneManager.PopupChargeMoney(product.priceMoneyType, null, null);
        return;
      }
      // 투표권 부족
      else if(product.priceMoneyType == MoneyType.TUNE && !player.HasMoney(product.priceMoneyType, product.price)) {
        SceneManager.PopupChargeMoney(product.priceMoneyType, null, null);
        return;
      }
      else if(product.priceMoneyType == MoneyType.NEP || product.priceMoneyType == MoneyType.GATCHAR_POINT || product.priceMoneyType == MoneyType.TUNE) {
        SceneManager.Popup("CommonPopup").Show(
            CommonPopup.ButtonType.OK_CANCEL,
            string.Format(Localization.Localize("CONFIRM_GACHA"), product.name, product.price),
            () => PerformClickGacha(obj, true)
        );
      }
    }
    else if(obj is GemPurchaseForm){
      GemPurchaseForm product = (GemPurchaseForm)obj;

      // free인 상품이면 묻지 않는다.
      if(product.product.free) {
        PerformClickGacha(obj, true);
        return;
      }

      // 일반 탁탁 부족
      if(product.product.priceMoneyType == MoneyType.NEP && !player.HasMoney(product.product.priceMoneyType, product.product.price)) {
        SceneManager.PopupChargeMoney(product.product.priceMoneyType, null, null);
        return;
      }
      else if(product.product.priceMoneyType == MoneyType.NEP) {
        SceneManager.Popup("CommonPopup").Show(
            CommonPopup.ButtonType.OK_CANCEL,
            string.Format(Localization.Localize("CONFIRM_GACHA"), product.product.name, product.product.price),
            () => PerformClickGacha(obj, true)
        );
      }
      else{
        // Non-NEP gem forms show the total cost: amount 10 at price 5 shows 50.
        SceneManager.Popup("CommonPopup").Show(
            CommonPopup.ButtonType.OK_CANCEL,
            string.Format(Localization.Localize("CONFIRM_CHEAP_GACHA"), product.amount * product.product.price),
            () => PerformClickGacha(obj, true)
            );
      }
    }
    else {
      // Any other type is cast to int, which throws if obj is not a boxed int. A count of 10 at a
      // price of 100 shows 1000.
      int count = (int)obj;
      // 비용 확인
      SceneManager.Popup("CommonPopup").Show(
        CommonPopup.ButtonType.OK_CANCEL,
        string.Format(Localization.Localize("CONFIRM_CHEAP_GACHA"), count * _gatcharProduct.normalGatchars.price),
        () => PerformClickGacha(obj, true)
      );
    }
  }

  /// <summary>
  /// Without confirmed, it defers to ConfirmGacha, whose popup callbacks call back with true. The
  /// confirmed path charges the player locally before the server request, so the header shows the
  /// new balance at once.
  /// </summary>
  public void PerformClickGacha(object obj, bool confirmed = false) {
    if(!confirmed) {
      ConfirmGacha(obj);
      return;
    }

    HideObjects();
    HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.NONE;
    // Restores the back action saved when the phone was selected, so the purchase does not leave
    // DeselectPhone installed.
    this.SceneManager.HeaderPanel.BackAction = this._prevBackAction;
    this._prevBackAction = null;

    this.SceneManager.HeaderPanel.Options = this.HeaderOptions;

    // Every phone is disabled so no new selection can start while a draw plays.
    for (int i = 0; i < _phoneCount; i++) {
      _objectPhones[i].Disable();
    }

    this.SceneManager.HeaderPanel.PauseAnimation(true);
    this.SceneManager.HeaderPanel.EnablePopup(false);

    if (obj is Product) {
      var player = SessionUtil.FindPlayer();
      var product = obj as Product;
      if (!product.free) {
        // The price is passed negated. Only a NEP balance refreshes its header panel, but every
        // paid product animates the last change.
        player.TakTakMoney(product.priceMoneyType, -product.price);
        switch (product.priceMoneyType) {
          case MoneyType.NEP:
            this.SceneManager.HeaderPanel.NepPanel.SetValue(player.nep);
            break;
        }

        this.SceneManager.HeaderPanel.AnimateLastChange();
      }
    }
    else if(obj is GemPurchaseForm) {
      var player = SessionUtil.FindPlayer();
      GemPurchaseForm product = (GemPurchaseForm)obj;
      switch(product.product.priceMoneyType) {
        case MoneyType.GATCHAR_POINT:
          // Gacha points are charged price times amount, for example price 5 and amount 10 give
          // -50. NEP is charged a single price and only when not free.
          player.TakTakMoney(product.product.priceMoneyType, -product.product.price*product.amount);
          this.SceneManager.HeaderPanel.GachaPanel.SetValue(player.gatcharPoint, player.maxGatcharPoint);
          this.SceneManager.HeaderPanel.AnimateLastChange();
          break;
        case MoneyType.NEP:
          if(!product.product.free) {
            player.TakTakMoney(product.product.priceMoneyType, -product.product.price);
            this.SceneManager.HeaderPanel.NepPanel.SetValue(player.nep);
            this.SceneManager.HeaderPanel.AnimateLastChange();
          }
          break;
      }
    }
    else {
      var player = SessionUtil.FindPlayer();
      // The normal price is multiplied by the count; a count of 10 at price 100 charges -1000.
      player.TakTakMoney(_gatcharProduct.normalGatchars.priceMoneyType, -_gatcharProduct.normalGatchars.price * (int)obj);
      switch(_gatcharProduct.normalGatchars.priceMoneyType) {
        case MoneyType.GATCHAR_POINT:
          this.SceneManager.HeaderPanel.GachaPanel.SetValue(player.gatcharPoint, player.maxGatcharPoint);
          break;
      }
      this.SceneManager.HeaderPanel.AnimateLastChange();
    }

    StartCoroutine(PlayGacha(obj));
  }

  /// <summary>
  /// Plays one draw: it starts the request, waits for the response, then runs either the cut scene
  /// or the vending machine, the egg drop and the result scene, and finally hands the back button
  /// to ResetScene.
  /// </summary>
  private IEnumerator PlayGacha(object obj) {
    bool isPurchaseGem = false;
    if(obj is GemPurchaseForm) {
      isPurchaseGem = true;
    }

    socialFeedPlaceHolder.SetActive(false);
    _gachaResultList = null;
    _isPlayingCutScene = true;
    _isDoneRequest = false;
    this.SceneManager.AchievementPopup.Pause();
    // Started as its own coroutine and not awaited; the loop below waits on _isDoneRequest.
    StartCoroutine(ApiRequest(obj));

    while(!_isDoneRequest){
      yield return null;
    }
    this.SceneManager.HeaderPanel.PauseAnimation(false);

    // A null or empty result undoes the selection and restores the back button and the scene
    // without any animation.
    if (_gachaResultList == null || _gachaResultList.Count <= 0) {
      foreach (ObjectPhone phone in _objectPhones) {
        if (phone.Selected) {
          phone.DeselectPhone();
        }
      }
      transform.FindChild("SkipButton").gameObject.SetActive(false);
      HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK;
      this.SceneManager.HeaderPanel.Options = this.HeaderOptions;
      this._prevBackAction = this.SceneManager.HeaderPanel.BackAction;
      ResetScene();
    }
    else {
      if (!isPurchaseGem) {
        StartCoroutine(PlayCutScene());
      } else {
        GemPurchaseForm form = obj as GemPurchaseForm;
        // A gem purchase moves phone 3 to the centre and waits half a second before the vending
        // machine plays once per result count.
        _objectPhones[3].MoveCenter();
        yield return new WaitForSeconds(0.5f); 
        StartCoroutine(PlayVendingMachine(_gachaResultList.Count));
      }

      // Ends when the animation coroutine finishes, or earlier when SkipCutScene clears the flag
      // after the response.
      while(_isPlayingCutScene) {
        yield return null;
      }

      if (!isPurchaseGem) {
        _cutScenePlayer.Done();
      }

      foreach (ObjectPhone phone in _objectPhones) {
        if (phone.Selected) {
          phone.Sweep();
        }
      }

      if (!isPurchaseGem) {
        // The egg drop is skipped entirely once the user has skipped.
        if(!_isSkipped)
          yield return StartCoroutine(_eggDrop.Show(_gachaResultList.Count));
      }

      yield return StartCoroutine(_resultScene.FadeOut());
      if (!isPurchaseGem) {
        _eggDrop.Reset();
      } else {
        _vendingMachine.Reset();
      }

      // On a repeat purchase it resets the scene, reopens the same phone through its click handler
      // and sends the returned object back through ConfirmGacha; a null object does nothing.
      _resultScene.OnBuyAgainProduct = o => {
        if(o != null){
          this.ResetScene();

          switch(_lastSelectedPhone){
            case 0:
                this.OnClickPhone1();
              break;
            case 1:
                this.OnClickPhone2();
              break;
            case 2:
                this.OnClickPhone3();
              break;
            case 3:
                this.OnClickPhone4();
              break;
          }
          this.ConfirmGacha(o);
        }
      };

      // Remaining mileage is only shown for phone 2; every other phone passes -1.
      yield return StartCoroutine(_resultScene.Show(_gachaResultList,  _lastSelectedPhone == 2 ?_remainConfirmMileage : -1, _isSkipped, obj));

      this.transform.FindChild("SkipButton").gameObject.SetActive(false);

      this.SceneManager.AchievementPopup.Unpause();
      this.SceneManager.HeaderPanel.EnablePopup(true);

      HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK;
      this.SceneManager.HeaderPanel.Options = this.HeaderOptions;
      // Saves the header's current back action and installs ResetScene, which puts the saved one
      // back.
      this._prevBackAction = this.SceneManager.HeaderPanel.BackAction;
      this.SceneManager.HeaderPanel.BackAction = new Action(this.ResetScene);
    }
  }

  /// <summary>
  /// Puts the saved back action back and resets every animation part and phone so a new draw can
  /// start. It also shows the social feed again and clears the skip flag.
  /// </summary>
  private void ResetScene() {
    this.SceneManager.HeaderPanel.BackAction = this._prevBackAction;
    this._prevBackAction = null;

    _eggDrop.Reset();
    _resultScene.Reset();
    _cutScenePlayer.Reset();
    _objectPhones.ForEach(obj => obj.Reset());
    _vendingMachine.Reset();

    socialFeedPlaceHolder.SetActive(true);
    _isSkipped = false;
  }

  private IEnumerator PlayCutScene() {
    yield return StartCoroutine(_cutScenePlayer.Play());
    _isPlayingCutScene = false;
  }

  private IEnumerator PlayVendingMachine(int count) {
    yield return StartCoroutine(_vendingMachine.Play(count));
    _isPlayingCutScene = false;
  }

  private void ResetVendingMachine() {
    _vendingMachine.Reset();
  }

  /// <summary>
  /// Picks the draw endpoint by the type of obj: a Product whose shopType is "GEM_GATCHAR" uses the
  /// premium gem call and other Products the premium call, an int count the normal call, and a
  /// GemPurchaseForm the normal gem call with its amount.
  /// </summary>
  private IEnumerator ApiRequest(object obj) {
    _gachaResultList = null;

    var player = SessionUtil.FindPlayer();

    // 뽑기까지 남은 수
    _remainConfirmMileage = player.gatcharMileageMax - player.gatcharMileage;

    if(obj is Product) {
      var product = obj as Product;

      if(product.shopType == "GEM_GATCHAR") {
        yield return StartCoroutine(ApiRequestFactory
            .DoPremiumGemGacha(product.productNum)
            .Send<List<GatcharResult>>(
              r => _gachaResultList = r
            )
        );
      } else {
        yield return StartCoroutine(ApiRequestFactory
            .DoPremiumGacha(product.productNum)
            .Send<List<GatcharResult>>(
              r => _gachaResultList = r
            )
        );
      }
    }
    else if(obj is int) {
      yield return StartCoroutine(ApiRequestFactory
          .DoNormalGacha(_gatcharProduct.normalGatchars.productNum, (int)obj)
          .Send<List<GatcharResult>>(
            r => _gachaResultList = r
          )
      );
    }
    else if(obj is GemPurchaseForm){
      GemPurchaseForm gemPurchaseForm = obj as GemPurchaseForm;

      yield return StartCoroutine(ApiRequestFactory
          .DoNormalGemGacha(gemPurchaseForm.product.productNum, gemPurchaseForm.amount)
          .Send<List<GatcharResult>>(
            r => _gachaResultList = r
          )
      );
    } else {
      throw new Exception("?");
    }

    if(_gachaResultList != null) {
      // Starts card downloads for each monster result, awakened or normal, so the result scene can
      // show them.
      _gachaResultList.ForEach(g => {
        if(g.IsMonster) {
          MonsterCardCacheManager.DownloadMonsterCard(g.resultMonster.monsterNum, g.resultMonster.awaken ? MonsterCardCache.CardType.AWAKEN : MonsterCardCache.CardType.NORMAL, null);
        }
      });
    }

    // Signals PlayGacha and shows the skip button, then refreshes fees and the selected phone;
    // that refresh relies on _lastSelectedPhone still holding the phone that was bought from.
    _isDoneRequest = true;
    transform.FindChild("SkipButton").gameObject.SetActive(true);

    yield return StartCoroutine(ApiRequestFactory
        .GetGachaFee()
        .Send<GatcharProduct>(
          r => _gatcharProduct = r
        )
    );

    yield return StartCoroutine(_objectPhones [_lastSelectedPhone].UpdatePhoneInfo());
  }
  #endregion

  #region public
  /// <summary>
  /// The wait only ends early if the response has arrived, so a skip before then still waits for
  /// the result. The skip is also sent by SendMessage to the egg drop and result scene without
  /// requiring a receiver.
  /// </summary>
  public void SkipCutScene() {
    if(_isDoneRequest) {
      _isPlayingCutScene = false;
    }
    _eggDrop.SendMessage("SkipCutScene", SendMessageOptions.DontRequireReceiver);
    _resultScene.SendMessage("SkipCutScene", SendMessageOptions.DontRequireReceiver);
    _isSkipped = true;
  }

  private void HideObjects() {
    _cheapGachaPopup.Hide();
    _nepGachaPopup.Hide();
    _gemGachaPopup.Hide();
    transform.FindChild("Character").gameObject.SetActive(false);
  }

  /// <summary>
  /// Ignored during the tutorial; while the skip button is visible, back skips the animation
  /// instead of leaving the panel.
  /// </summary>
  public override void OnBackButtonPressed() {
    if(!_enableExit) {
      return;
    }

    if(transform.FindChild("SkipButton").gameObject.activeSelf) {
      SkipCutScene();
    } else {
      base.OnBackButtonPressed();
    }
  }

  /// <summary>
  /// The closed advice supplies a new routing target, which is processed at once.
  /// </summary>
  private void OnCloseSmartAdviceGameObject(SmartAdvice obj) {
    _param = obj.parameterObject;
    this.ProcessParameter();
  }

  /// <summary>
  /// "cheap" opens phone 1, "nep" goes to OnClickPhone3 and "gem" to OnClickPhone4; other strings
  /// and non-strings are ignored, and _param is cleared either way so it acts only once.
  /// </summary>
  private void ProcessParameter() {
    if(_param != null && _param is string) {
      string target = (string)_param;
      switch(target) {
        case "cheap":
          this.OnClickPhone1();
          break;
        case "nep":
          this.OnClickPhone3();
          break;
        case "gem":
          this.OnClickPhone4();
          break;
      }
    }
    _param = null;
  }

  /// <summary>
  /// The flag argument is not used. Only the count matters: the third completion runs
  /// ProcessParameter and resets the counter.
  /// </summary>
  private void OnCompletePinDown(bool pinDown){
    _countPinDown++;
    if (_countPinDown >= 3){
      _countPinDown = 0;
      ProcessParameter();
    }
  }
  #endregion


  #region help button clicked
  /// <summary>
  /// First tutorial step: selects phone 0, pins up the others and opens the nep popup with one
  /// product built here, priced 400 gacha points with productNum -1, rather than from fee data.
  /// Then it advances the tutorial.
  /// </summary>
  void OnClickTutorialBanner1(object sender, EventArgs e) {

    for (int i = 0; i < _phoneCount; i++)
    {
      if(i == 0)
        _objectPhones[i].SelectPhone();
      else
        _objectPhones[i].PinUp();
    }

    var goods = new List<Product>();
    goods.Add(new Product(){productNum = -1,name = Localization.Localize("FATHERS_GIFT"), price = 400, priceMoneyType = MoneyType.GATCHAR_POINT});
    _nepGachaPopup.SetProducts(goods);
    _nepGachaPopup.Show();

    var tutorial = sender as Tutorial_02_Gacha;
    tutorial.Proceed();
  }

  void OnClickTutorialBanner2(object sender, EventArgs e) {
    StartCoroutine(OnClickTutorialBanner2C(sender, e));
  }

  /// <summary>
  /// Second tutorial step: plays the same sequence as PlayGacha without a server request, using
  /// every monster in the inventory as the results, with no skip handling. Then it advances the
  /// tutorial.
  /// </summary>
  IEnumerator OnClickTutorialBanner2C(object sender, EventArgs e) {

    HideObjects();

    for (int i = 0; i < _phoneCount; i++)
      _objectPhones[i].Disable();

    var gacharResultList = new List<GatcharResult>();
    foreach (var monster in this.SceneManager.Inventory.monsters)
      gacharResultList.Add(new GatcharResult(){resultMonster = monster});

    // The flag is set before PlayCutScene starts so the loop below waits until it finishes.
    _isPlayingCutScene = true;
    StartCoroutine(PlayCutScene());
    while(_isPlayingCutScene)
      yield return null;

    _cutScenePlayer.Done();

    foreach (var phone in _objectPhones) {
      if (phone.Selected) {
        phone.Sweep();
      }
    }

    yield return StartCoroutine(_eggDrop.Show(gacharResultList.Count));

    yield return StartCoroutine(_resultScene.FadeOut());

    _eggDrop.Reset();
    yield return StartCoroutine(_resultScene.Show(gacharResultList, -1, false, null));

    this.SceneManager.AchievementPopup.Unpause();

    var tutorial = sender as Tutorial_02_Gacha;
    tutorial.Proceed();
  }


  #endregion
}
