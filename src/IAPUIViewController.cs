using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Есть два способа закрытия окна торговой точки IAP, так как как многие окна фиксируются с помощью %WindowLocker%
/// стандартное закрытие окна %DoClose%, при покупке полного варианта закрытие через IAPUIViewController
///  AppState.instance.Message("mgn_cancelMenuesReqMenuAction",...)! (может быть базовый вариант и правильный)
///  присланый из MageAppUICommand сигнал, торговая точка игнорит, приходится вручную завершать через Messenger.Broadcast("mg_iapCloseUIView")
/// Очень не стабильная логика работы, возможно причина в настройках системы
///  system.lockWindowsReqAction = true, system.lockMouseRaycster = false!
///  system.lockMouseRaycster менее зависимый параметра чем system.interactable. </summary>
/// <media name="file" value="DevelopmentSources/logic/iap/IAPUIViewController.cs" />
[DisallowMultipleComponent]
public class IAPUIViewController : MonoBehaviour
{
    public GameObject textIAPMessage;

    TMPro.TextMeshPro _text;

    /// <summary>
    /// Fixed per-language messages kept next to the localized list; the text shown comes from
    /// _curTextMessages.
    /// </summary>
    [System.NonSerialized]
    Dictionary<MageAppUILang, string[]> _textMessages = new Dictionary<MageAppUILang, string[]>()
{
  {
    MageAppUILang.ru,
    new string[]{
       "Подключение к Google Play!\r\nПожалуйста, подождите...",
       "Не удается подключиться к Google Play!\r\nУбедитесь, что Ваше сетевое соединение активно,\r\nи повторите попытку",
       "На устройстве недостаточно\r\nсвободного места для загрузки\r\nинформации о IN-APP PURCHASES!",
       "Пожалуйста, подождите...",
       "ПОКУПКА ПРЕРВАНА! ",
       "Обновление покупок..."}
    },
  {
    MageAppUILang.en,
    new string[]{
       "Connecting to Google Play!\r\nPlease wait...",
       "Cannot connect to Google Play!\r\nPlease check your internet connection\r\nand try again!",
       "THE DEVICE DOES NOT HAVE\r\nENOUGH FREE SPACE FOR DOWNLOADING\r\nIN-APP PURCHASES INFORMATION!",
       "Please wait...",
       "PURCHASES CANCELED! ",
       "Updating purchases..."}
    }
  };
    /// <summary>
    /// messagesLocalized
    /// </summary>
    string[] messagesLocalized = new string[5];
    /// <summary>
    /// Indexes: 0 connecting, 1 connect failed, 2 no free space, 3 waiting, 4 purchase cancelled.
    /// Any id outside the array leaves the field blank.
    /// </summary>
    string[] _curTextMessages;
    /// <summary>
    /// Флаг успешного запроса базовой корзины IAP </summary>
    bool _didOpen;
    /// <summary>
    /// Флаг блокирующий повторные запросы он IAPUIViewController </summary>
    bool _inProcess;
    /// <summary>
    /// Флаг при нулевом результате IAP закрывает окно без бонусного сообщения </summary>
    bool _didRefreshing;
    /// <summary>
    /// Set by DoClose so that the delayed close broadcast is scheduled only once per window.
    /// </summary>
    bool _isClosing;

    void UpdateTextMessage(int textMessageId)
    {
        if (_text)
        {
            // clear in call, to get rid of any trailing messages that may be in the textfield...
            _text.text = string.Empty;

            // Out-of-range ids are accepted and simply leave the text empty; DoClose passes 5
            // against a 5-entry array.
            if ((textMessageId >= 0) && (textMessageId < _curTextMessages.Length))
                _text.text = _curTextMessages[textMessageId];
        }
    } // UpdateTextMessage

    /// <summary>
    /// autoClose </summary>
    void AutoClose(int textMessageId = 1, float waitTime = 3f)
    {
        UpdateTextMessage(textMessageId);
        // All buttons, Close included, are disabled while the window counts down to closing.
        Messenger.Broadcast("mg_iapUICmdCanExecute", new List<IAPAction> { IAPAction.Purchase,IAPAction.PurchaseFull, IAPAction.Restore, IAPAction.Close }, false);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitTime, () => DoClose()));
    } // AutoClose

    void OnRequestProductComplete(bool didSucceed)
    {
        // The request is finished whether or not it succeeded, so later commands are no longer
        // blocked by it.
        _inProcess = false;
        _didOpen = didSucceed;

        if (didSucceed)
        {
            // reset our textfield to be blank
            if (_text)
                _text.text = string.Empty;

            // Only Purchase and Restore are enabled here; PurchaseFull and Close were already
            // enabled in Start.
            Messenger.Broadcast("mg_iapUICmdCanExecute",
              new List<IAPAction> { IAPAction.Purchase, IAPAction.Restore }, true);
        }
        else
        {
            // При первом IAP невозможно подключиться к серверам IAP, не срабатывает evt_inAppDidRestoreNativeCall. 
            // Проверка проходит до запросов IAP.Request, после IAP.Register.
            var processRetryCount = PlayerPrefs.GetInt("rennovia_iap_requestfailed", 0) + 1;
            // The failure count persists across launches; for example, a third failed launch
            // stores 3.
            PlayerPrefs.SetInt("rennovia_iap_requestfailed", processRetryCount);
            PlayerPrefs.Save();
            // typelog:Terminate,milestonelog:Terminate,systemlog:Terminate,linelog:mg,taglog:rennovia.iap, templog:Event
            if (processRetryCount == 1)
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent("rennovia.iap.RequestFailed", new Dictionary<string, object> { { "count_failed", processRetryCount } });

            // может быть, например, недоступен, но начнёт работать после покупки полного варианта
            AutoClose(1, 5f);
        }
    } // OnRequestProductComplete

    void OnActionComplete(IAPAction action, string productId, bool didSucceed, string error)
    {
        switch (action)
        {
            case IAPAction.Restore:
                _inProcess = false;
                _didRefreshing = true;

                if (_text)
                    _text.text = string.Empty;

                // A restore closes the window whatever the result; _didRefreshing tells the closer
                // to refresh the product state.
                DoClose();
                break;

            case IAPAction.Purchase:
            case IAPAction.PurchasePick:
                _inProcess = false;

                if (didSucceed)
                {
                    _didRefreshing = true;

                    if (_text)
                        _text.text = string.Empty;

                    // Reports one purchase made after earlier request failures; the
                    // "sendrequestfailed" flag keeps the event to once per install.
                    int processRetryCount = PlayerPrefs.GetInt("rennovia_iap_requestfailed", 0);
                    if (processRetryCount > 0)
                    {
                        var processSendRetryStatus = PlayerPrefs.GetInt("rennovia_iap_sendrequestfailed", 0);
                        if (processSendRetryStatus == 0)
                        {
                            PlayerPrefs.SetInt("rennovia_iap_sendrequestfailed", 1);
                            PlayerPrefs.Save();
                            // typelog:Terminate,milestonelog:Terminate,systemlog:Terminate,linelog:mg,taglog:rennovia.iap, templog:Event
                            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent("rennovia.iap.BuyAfterFailed", new Dictionary<string, object> { { "count_failed", processRetryCount } });
                        }
                    }

                    DoClose();
                }
                else
                {
                    UpdateTextMessage(4);

                    if (_text)
                        _text.text += "\r\n" + error;

                    // After a failure every command is enabled again so the user can retry or
                    // close.
                    Messenger.Broadcast("mg_iapUICmdCanExecute",
                      new List<IAPAction> { IAPAction.Purchase, IAPAction.PurchaseFull, IAPAction.Restore, IAPAction.Close }, true);
                    // Auto-purchase listens for this and closes the window on failure as well.
                    Messenger.Broadcast("mg_iapUIPurchaseComplete", productId, false);
                }
                break;
        }
    } // OnActionComplete

    /// <summary>
    /// Определяет недоступность обработки кнопок IAPUIViewController </summary>
    void OnUICommand(IAPAction action, string productId)
    {
        // While a request or action is running, only Close is accepted.
        if (_inProcess && (action != IAPAction.Close))
            return;

        switch (action)
        {
            case IAPAction.Close:
                DoClose();
                break;

            case IAPAction.Restore:
            case IAPAction.Purchase:
            case IAPAction.PurchasePick:
                DoAction(action, productId);
                break;

            default:
                Debug.LogError("IAPUIViewController:OnUICommandAction: not supported command: ".AddTime() + action);
                break;
        }
    } // OnUICommand
      /// <summary>
      /// doClose Отправляет offerDidClose для закрытия окна UI IAP, также пересоздаёт StoreFront, если Pick покупки через транзитивное окно. </summary>
    void DoClose()
    {
        if (_isClosing)
            return;
        _isClosing = true;
        UpdateTextMessage(5);
        Messenger.Broadcast("mg_iapUICmdCanExecute", new List<IAPAction> { IAPAction.Purchase, IAPAction.PurchaseFull, IAPAction.Restore, IAPAction.Close }, false);
        // The close is broadcast after a 5 second delay and only if the window owner still
        // listens.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(5f, () =>
        {
            if (Messenger.eventTable.ContainsKey("mg_iapCloseUIView"))
                Messenger.Broadcast("mg_iapCloseUIView", _didRefreshing);
        }));
    } // DoClose

    /// <summary>
    /// Вызывает правильный процесс IAP, выбор зависит от текущего статуса истории процесса IAP или использовать InAppProducts.RestoreTransaction. </summary>
    /// <param name="action">
    /// Action. </param>
    /// <param name="productId">
    /// Product identifier. </param>
    void DoAction(IAPAction action, string productId)
    {
        // An action needs a successful product request, no action already running, and no close in
        // progress.
        if (!_didOpen || _inProcess || _isClosing)
            return;

        _inProcess = true;
        UpdateTextMessage(3);
        // Close stays enabled during an action so the window can still be left.
        Messenger.Broadcast("mg_iapUICmdCanExecute", new List<IAPAction> { IAPAction.Purchase, IAPAction.PurchaseFull, IAPAction.Restore }, false);
        Messenger.Broadcast("mg_iapAction", action, productId);
    }
    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        Messenger.AddListener<bool>("mg_iapReqProductComplete", OnRequestProductComplete);
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
        Messenger.AddListener<IAPAction, string>("mg_iapUICommand", OnUICommand);

        if (textIAPMessage == null)
            textIAPMessage = this.gameObject.FindChild("TextIAPMessage");
        if (textIAPMessage)
            _text = textIAPMessage.GetComponent<TextMeshPro>();

        // The order must match the message ids used by the calls to UpdateTextMessage.
        messagesLocalized = new string[]
        {
            I2.Loc.ScriptLocalization.Get("rennovia/IAP_GP_CONNECTING"),
            I2.Loc.ScriptLocalization.Get("rennovia/IAP_GP_CONNECTING_FAIL"),
            I2.Loc.ScriptLocalization.Get("rennovia/IAP_NO_FREE_SPACE"),
            I2.Loc.ScriptLocalization.Get("rennovia/IAP_WAITING"),
            I2.Loc.ScriptLocalization.Get("rennovia/IAP_PURCHASE_CANCELLED")
        };

        _curTextMessages = messagesLocalized;
    }
    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        UpdateTextMessage(0);

        _didRefreshing = false;
        _inProcess = false;
        _isClosing = false;
        // Without a network connection the window shows message 1 and closes after 3 seconds, with
        // no store request.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AutoClose();
            return;
        }

        // If free disk space is below the store minimum, the window shows message 2 and closes
        // after 5 seconds.
        if (SysUtilsProxy.freeDiskSpace < InAppProducts.instance.minFreeSpace)
        {
            AutoClose(2, 5);
            return;
        }

        // Так в любом случае нужно возможно обработать покупку полной версии
        Messenger.Broadcast("mg_iapUICmdCanExecute", new List<IAPAction> { IAPAction.PurchaseFull, IAPAction.Close }, true);
        // Blocks store actions until OnRequestProductComplete clears this flag.
        _inProcess = true;
        _didOpen = false;
        Messenger.Broadcast("mg_iapReqProduct");
    } // Start

    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey("mg_iapReqProductComplete"))
            Messenger.RemoveListener<bool>("mg_iapReqProductComplete", OnRequestProductComplete);
        if (Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
            Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
        if (Messenger.eventTable.ContainsKey("mg_iapUICommand"))
            Messenger.RemoveListener<IAPAction, string>("mg_iapUICommand", OnUICommand);
    } // OnDestroy
} // class IAPUIViewController
