/*
 * Sends game requests to a server as AES-encrypted JSON and returns the decrypted reply text to a
 * callback. Each payload is JSON-encoded, encrypted, Base64-encoded and posted. A network failure
 * or an undecodable reply reaches the callback as null. A request can be sent directly, run as a
 * coroutine, or queued on the shared instance, whose single coroutine runs the queue one request
 * at a time. Purchases become queued requests built from store receipt data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;
using System.ArrayExtensions;
using System.Security.Cryptography.X509Certificates;

public class APIManager : MonoBehaviour
{
    public static string APIURI = Environment.GetEnvironmentVariable("GAME_API_URI") ?? "http://game-api.example:8088";
    public const string APIROOT = "/api3/";
    /// <summary>
    /// The full address is APIURI + APIROOT + api name + this suffix. For example, UserGameinfo
    /// gives APIURI followed by /api3/UserGameinfo/index/format/jsonwenee.
    /// </summary>
    public const string API_FORMAT = "/index/format/jsonwenee";

    public const string API_UserFriendFBAdd = "UserFriendFBAdd";
    public const string API_UserFriendsFBGet = "UserFriendsFBGet";
    public const string API_UserFriendsFBGetStage = "UserFriendsFBGetStage";
    public const string API_UserFriendsFBGetProgress = "UserFriendsFBGetProgress";
    public const string API_UserRankFBAdd = "UserRankFBAdd";
    public const string API_UserGameinfo = "UserGameinfo";
    public const string API_UserStageInfo = "UserStageInfo";
    public const string API_UserCupon = "UserCupon";
    public const string API_CashProductBuy = "CashProductBuy";
    public const string API_UserFBSave = "UserFBSave";
    public const string API_UserCultureGet = "UserCultureGet";
    public const string API_UserCultureDelete = "UserCultureDelete";
    public const string API_UserCultureInfo = "UserCultureInfo";
    
    private static APIManager _instance;
    public static APIManager instance
    {
        get
        {
            if (!_instance) {
                GameObject obj = new GameObject("_APIManager");
                // Kept across scene loads, so a queued request is not dropped by a level change.
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<APIManager>();
            }
            return _instance;
        }
    }

    public Queue<RequestData> requestQueue = new Queue<RequestData>();
    /// <summary>
    /// Counts requests that are queued or still running, not just those left in requestQueue. It
    /// drops only after a request finishes, which keeps a second drain loop from starting.
    /// </summary>
    private int requestQueueCount = 0;

    /// <summary>
    /// When set, this is called before onComplete(null) whenever a request ends with a transport
    /// exception; decryption failures do not call it.
    /// </summary>
    public static Action execptionHandler;

    /// <summary>
    /// Runs queued requests strictly one after another, waiting for each RequestCo to finish before
    /// taking the next. Example: A is added (count 1, loop starts); B is added while A runs (count
    /// 2, no new loop); A ends (count 1) and the loop takes B.
    /// </summary>
    IEnumerator QueueCheck()
    {
        while (requestQueueCount > 0) {
            RequestData req = requestQueue.Dequeue();
            yield return StartCoroutine(RequestCo(req.api, req.data, req.onComplete));
            requestQueueCount--;
        }
    }

    public void AddRequestQueue(RequestData req)
    {
        requestQueue.Enqueue(req);
        requestQueueCount++;

        // Only the step from zero to one starts the loop. While a loop is active the count stays
        // above zero, so later adds just join the queue.
        if (requestQueueCount == 1) StartCoroutine(QueueCheck());
    }

    /// <summary>
    /// Sends without waiting and reports through onComplete: with the decrypted text, or with null
    /// if the request failed or the reply could not be decoded.
    /// </summary>
    public static void Request(string api, Hashtable data, Action<string> onComplete)
    {
        HTTP.Request.LogAllRequests = false;
        HTTP.Request.VerboseLogging = false;

        string strJSON = JSON.JsonEncode(data);
        string enc = AES_encrypt(strJSON, "YOUR_32_BYTE_AES_KEY_PLACEHOLDER");

        byte[] encBytes = Encoding.UTF8.GetBytes(enc);

        HTTP.Request request = new HTTP.Request("post", APIURI + APIROOT + api + API_FORMAT, encBytes);
        request.AddHeader("Content-Type", "application/jsonwenee");
        request.Send((r) => {
            if (r.exception != null) {
                if (execptionHandler != null) execptionHandler();
                if (onComplete != null) onComplete(null);
            } else {
                string result = null;
                // Bad Base64, wrong padding or a key mismatch throws inside AES_decrypt; the catch
                // turns that into null, and finally still reports it.
                try {
                    result = AES_decrypt(r.response.Text, "YOUR_32_BYTE_AES_KEY_PLACEHOLDER");
                } catch {
                    result = null;
                } finally {
                    if (onComplete != null) onComplete(result);
                }
            }
        });
    }

    /// <summary>
    /// Coroutine form of Request, with request logging turned on. It polls isDone once per frame
    /// and calls onUpdate each frame until the reply arrives, so a caller can yield on it.
    /// </summary>
    public static IEnumerator RequestCo(string api, Hashtable data, Action<string> onComplete, Action onUpdate = null)
    {
        HTTP.Request.LogAllRequests = true;
        HTTP.Request.VerboseLogging = true;

        string strJSON = JSON.JsonEncode(data);
        string enc = APIManager.AES_encrypt(strJSON, "YOUR_32_BYTE_AES_KEY_PLACEHOLDER");

        byte[] encBytes = Encoding.UTF8.GetBytes(enc);

        HTTP.Request request = new HTTP.Request("post", APIURI + APIROOT + api + API_FORMAT, encBytes);
        request.AddHeader("Content-Type", "application/jsonwenee");
        request.Send();
        while (!request.isDone) {
            if (onUpdate != null) onUpdate();
            yield return null;
        }

        if (request.exception != null) {
            if (execptionHandler != null) execptionHandler();
            if (onComplete != null) onComplete(null);
        } else {
            string result = null;
            try {
                result = AES_decrypt(request.response.Text, "YOUR_32_BYTE_AES_KEY_PLACEHOLDER");
            } catch {
                result = null;
            } finally {
                if (onComplete != null) onComplete(result);
            }
        }
    }

    /// <summary>
    /// Encrypts the UTF-8 bytes of Input with AES in CBC mode with PKCS7 padding and returns
    /// Base64. The length of the key's bytes, not the KeySize line, sets the key size. Example: a
    /// 5-byte input pads to one 16-byte block, which becomes 24 Base64 characters.
    /// </summary>
    public static string AES_encrypt(string Input, string key)
    {
        RijndaelManaged RijndaelCipher = new RijndaelManaged();
        RijndaelCipher.KeySize = 256;
        RijndaelCipher.BlockSize = 128;
        RijndaelCipher.Mode = CipherMode.CBC;
        RijndaelCipher.Padding = PaddingMode.PKCS7;
        RijndaelCipher.Key = Encoding.UTF8.GetBytes(key);
        // Both methods set the same IV; a reply decrypts only if the other side used it too.
        RijndaelCipher.IV = new byte[16];

        var Encryptor = RijndaelCipher.CreateEncryptor(RijndaelCipher.Key, RijndaelCipher.IV);
        byte[] encrypted = null;
        using (var mStream = new System.IO.MemoryStream()) {
            using (var cStream = new CryptoStream(mStream, Encryptor, CryptoStreamMode.Write)) {
                byte[] toEncrypt = Encoding.UTF8.GetBytes(Input);
                cStream.Write(toEncrypt, 0, toEncrypt.Length);
            }
            // The CryptoStream is disposed before this read, which writes the final padded block;
            // reading earlier would lose it.
            encrypted = mStream.ToArray();
        }

        string Output = Convert.ToBase64String(encrypted);

        return Output;
    }

    public static string AES_decrypt(string Input, string key)
    {
        RijndaelManaged RijndaelCipher = new RijndaelManaged();
        RijndaelCipher.KeySize = 256;
        RijndaelCipher.BlockSize = 128;
        RijndaelCipher.Mode = CipherMode.CBC;
        RijndaelCipher.Padding = PaddingMode.PKCS7;
        RijndaelCipher.Key = Encoding.UTF8.GetBytes(key);
        RijndaelCipher.IV = new byte[16];

        // Uses the Key and IV set above, matching AES_encrypt. Input must be Base64 of whole
        // 16-byte blocks or an exception is thrown.
        var Decryptor = RijndaelCipher.CreateDecryptor();
        byte[] fromEncrypt = null;
        using (var mStream = new System.IO.MemoryStream()) {
            using (var cStream = new CryptoStream(mStream, Decryptor, CryptoStreamMode.Write)) {
                byte[] toEncrypt = Convert.FromBase64String(Input);
                cStream.Write(toEncrypt, 0, toEncrypt.Length);
            }
            fromEncrypt = mStream.ToArray();
        }

        string Output = Encoding.UTF8.GetString(fromEncrypt);

        return Output;
    }

    /// <summary>
    /// Builds a CashProductBuy request from a completed store purchase and queues it. It returns
    /// without sending when paydata is null.
    /// </summary>
    public static void CashProductBuy(PayData paydata, Item item)
    {
        if(paydata == null) return;

        string platform = string.Empty;
        string marketdiv = string.Empty;
        // The platform and store label come from the running platform; any other editor or player
        // falls into the last branch.
        if(Application.platform == RuntimePlatform.Android) {
            platform = "AND";
            marketdiv = "google";
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            platform = "IOS";
            marketdiv = "apple";
        } else if(Application.platform == RuntimePlatform.WindowsEditor
               || Application.platform == RuntimePlatform.OSXEditor) {
            platform = "EDITOR";
            marketdiv = "test";
        } else {
            platform = "ETC";
            marketdiv = "etc";
        }

        string market_orderno= string.Empty,
               market_time = string.Empty,
               market_state = string.Empty,
               market_productid = string.Empty,
               market_payno = string.Empty,
               payload = string.Empty;

        Soomla.Store.MarketItem marketItem = null;

        if(paydata.pvi != null) {
            // Throws InvalidCastException if the purchase type is not a market purchase.
            marketItem = ((Soomla.Store.PurchaseWithMarket)paydata.pvi.PurchaseType).MarketItem;
        }

        if(paydata.payload != null) {
            // Handles two receipt shapes. One has an originalJson field that is parsed for order,
            // time, state, product and token. The other has transaction identifiers and a Base64
            // receipt. Whichever is present becomes pay_data.
            if(paydata.payload.ContainsKey("originalJson")) {
                payload = paydata.payload["originalJson"];
                JSONObject jsonObject = new JSONObject(payload);
                if(jsonObject.HasField("orderId")) {
                    market_orderno = jsonObject["orderId"].str;
                }
                if(jsonObject.HasField("purchaseTime")) {
                    // Numbers are read with ToString and text fields with str; a missing field
                    // leaves an empty string.
                    market_time = jsonObject["purchaseTime"].ToString();
                }
                if(jsonObject.HasField("purchaseState")) {
                    market_state = jsonObject["purchaseState"].ToString();
                }
                if(jsonObject.HasField("productId")) {
                    market_productid = jsonObject["productId"].str;
                }
                
                if(jsonObject.HasField("purchaseToken")) {
                    market_payno = jsonObject["purchaseToken"].str;
                }
            } else {
                if(marketItem != null) market_productid = marketItem.ProductId;
                if(paydata.payload.ContainsKey("transactionIdentifier")) {
                    market_orderno = paydata.payload["transactionIdentifier"];
                }
                if(paydata.payload.ContainsKey("originalTransactionIdentifier")) {
                    market_payno = paydata.payload["originalTransactionIdentifier"];
                }
                if(paydata.payload.ContainsKey("receiptBase64")) {
                    payload = paydata.payload["receiptBase64"];
                }
            }
        }

        RequestData req = new RequestData();
        req.api = APIManager.API_CashProductBuy;
        req.data = new Hashtable();
        req.data.Add("user_uid", SystemInfo.deviceUniqueIdentifier);
        req.data.Add("market_div", marketdiv);
        req.data.Add("market_payno", market_payno);
        req.data.Add("market_orderno", market_orderno);
        req.data.Add("market_time", market_time);
        req.data.Add("market_state", market_state);
        req.data.Add("market_productid", market_productid);
        req.data.Add("platform", platform);
        // Without a market item, the price falls back to the item's own price and the currency is
        // empty; item must not be null here.
        req.data.Add("price", marketItem == null ? item.priceCash : marketItem.Price);
        req.data.Add("currency", marketItem == null ? string.Empty : marketItem.MarketCurrencyCode);
        req.data.Add("product_uid", item.uid);
        req.data.Add("pay_data", payload);
        req.data.Add("OS", SystemInfo.operatingSystem);
        // The reply is discarded; the queue still makes this request wait for any earlier queued
        // request.
        req.onComplete = (r) => {
        };
        instance.AddRequestQueue(req);
    }
}
