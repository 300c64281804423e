/*
 * Wraps every HTTP exchange with the app's backend: cached JSON files are read with GET, and named
 * server actions are sent with POST through CallApiAsync. CallApiAsync first fetches a server
 * timestamp, then serializes the request object in camelCase, posts it, and deserializes the reply
 * into an IApiResponse type. The wrappers below it build a request object, pick an action name,
 * and cut the reply down to a payload, a flag, the whole response, null or an empty string.
 * GetTalkInfo and GetHomePage try a cache file first and call the API only when the file is
 * missing or more than three hours old; GetTalkInfo also keeps its result in App.TalkInfo. Every
 * request shares one static HttpClient, and most failures come back as values rather than
 * exceptions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;

namespace TalkApp2BothNew.Services
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state and is used only through
    /// its static methods.
    /// </summary>
    public class ApiService
    {
        /// <summary>
        /// Created once in the static constructor with no custom settings and reused for every GET
        /// and POST below.
        /// </summary>
        private static HttpClient _client;
        /// <summary>
        /// The camelCase resolver is applied only when serializing outgoing request bodies and the
        /// fallback error object in CallApiAsync. Responses are deserialized with JsonConvert
        /// defaults, which match property names without regard to case.
        /// </summary>
        private static JsonSerializerSettings _settings;

        static ApiService()
        {
            _client = new HttpClient();                       
            _settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        }

        /// <summary>
        /// Sends GET apiUri?Action=TimeStamp and parses the body as a long. A network error, a
        /// non-2xx status or a body that is not a number all end in the catch and return 0. Callers
        /// then send TimeStamp=0 instead of seeing an exception.
        /// </summary>
        private static async Task<long> ServerTimeStamp()
        {
            try
            {
                var uri = App.apiUri + "?Action=TimeStamp";

                var res = await _client.GetAsync(uri);
                // Throws for any non-2xx status, which sends control to the catch and the 0
                // result.
                res.EnsureSuccessStatusCode();

                return long.Parse(await res.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// The name is joined to App.cacheFileUri with no separator added, so the base URI must
        /// already end where a file name can follow. It returns default(T), which is null for
        /// reference types, when not online, on an HTTP error or on JSON that does not parse.
        /// Callers therefore cannot tell a missing file from being offline.
        /// </summary>
        public static async Task<T> GetCacheFile<T>(string cacheFileName)
        {
            try
            {
                // Only full Internet access goes ahead; any other NetworkAccess value returns
                // default(T) without a request. This checks Xamarin.Essentials directly, whereas
                // CallApiAsync uses App.CheckNetworkAccess.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return default(T);

                var cacheFileUri = App.cacheFileUri + cacheFileName;
                var res = await _client.GetAsync(cacheFileUri);
                res.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<T>(await res.Content.ReadAsStringAsync());                
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Same fetch-and-deserialize steps as GetCacheFile, but the caller supplies the complete
        /// URI rather than a file name under App.cacheFileUri.
        /// </summary>
        public static async Task<T> GetCacheObj<T>(string cacheFileUri)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return default(T);

                var res = await _client.GetAsync(cacheFileUri);
                res.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<T>(await res.Content.ReadAsStringAsync());
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Shared path for every server action. When offline it returns default(T), which is null,
        /// and wrappers that then read res.Result fall into their own catch blocks. Any other
        /// failure is returned as a T whose Result is false. So a null return means only that the
        /// network check failed.
        /// </summary>
        private static async Task<T> CallApiAsync<T>(string actionName, object requObj) where T : Interfaces.IApiResponse
        {
            try
            {
                if (App.CheckNetworkAccess() == false)                
                    return default(T);

                // Fetched before every action, so each API call makes two HTTP round trips. If the
                // timestamp fetch fails, the value is 0 and the POST still goes ahead.
                var serverDt = await ServerTimeStamp();
                string requJson = JsonConvert.SerializeObject(requObj, _settings);

                // For example, action "Login" with timestamp 1234 gives
                // "{apiUri}?Action=Login&TimeStamp=1234". App.apiUri must therefore carry no query
                // string of its own.
                string url = string.Format("{0}?Action={1}&TimeStamp={2}", App.apiUri, actionName, serverDt);
                // The body is JSON but is labelled text/plain in UTF-8, so the server must read it
                // as raw text.
                var content = new StringContent(requJson, Encoding.UTF8, "text/plain");
                HttpResponseMessage res = await _client.PostAsync(url, content);
                res.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<T>(await res.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                // T cannot be built directly from an ApiResponse, so the failure object is
                // serialized and then deserialized into T. Result, ErrCode, ErrMsg and CustErrMsg
                // land on matching properties of T, and every other member of T keeps its default
                // value.
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(new ApiResponse
                {
                    Result = false,
                    ErrCode = ErrorCodes.ProcException,
                    ErrMsg = ex.Message.ToString(),
                    CustErrMsg = "系統發生錯誤（..）！"
                }, _settings));
            }
        }

        /// <summary>
        /// Returns the server's Result flag. When offline, CallApiAsync returns null, reading
        /// Result throws, and the catch returns false.
        /// </summary>
        internal static async Task<bool> LogDeviceUse(string action)
        {
            try
            {
                var requObj = new LogDeviceUseApiRequest(action);

                ApiResponse res = await CallApiAsync<ApiResponse>("LogDeviceUse", requObj);

                return res.Result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the raw JSON text of the theme file without deserializing it, and an empty
        /// string when offline or on any failure. Callers must parse the text and check it for
        /// emptiness themselves.
        /// </summary>
        internal static async Task<string> GetAppTheme()
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)                    
                    return "";

                // With talkID 5, for example, the file name becomes "ThemeV2_5.json".
                var cacheFileUri = App.cacheFileUri + string.Format("{0}.json", "ThemeV2_" + App.talkID);

                var res = await _client.GetAsync(cacheFileUri);
                res.EnsureSuccessStatusCode();

                var resJson = await res.Content.ReadAsStringAsync();
                return resJson;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Looks in three places in turn: the in-memory App.TalkInfo, then the
        /// TalkInfo_{talkID}.json cache file, then the TalkInfo action. A copy counts as fresh only
        /// while CreateTime is later than now minus three hours. At 12:00, for example, a
        /// CreateTime of 09:30 passes and 08:59 does not.
        /// </summary>
        internal static async Task<TalkInfo> GetTalkInfo()
        {
            try
            {
                if (App.TalkInfo != null && App.TalkInfo.CreateTime > DateTime.Now.AddHours(-3))
                    return App.TalkInfo;

                var cacheFileName = string.Format("{0}.json", "TalkInfo_" + App.talkID);
                // App.TalkInfo is overwritten by whatever the cache read gives, including null or
                // a stale copy. After a failed cache fetch, the shared in-memory value is
                // therefore cleared or stale until the API call succeeds.
                App.TalkInfo = await GetCacheFile<TalkInfo>(cacheFileName);

                if (App.TalkInfo != null && App.TalkInfo.CreateTime > DateTime.Now.AddHours(-3))
                    return App.TalkInfo;


                var requObj = new TalkInfoApiRequest { };                
                var res = await CallApiAsync<TalkInfoApiResponse>("TalkInfo", requObj);
                // On a server failure the method returns null, but App.TalkInfo keeps the value
                // set by the cache read above. When offline, res is null, reading Result throws,
                // and the catch returns null.
                if (res.Result == true)
                {
                    App.TalkInfo = res.TalkInfo;
                    return App.TalkInfo;
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
                     
        /// <summary>
        /// The freshness limit is three hours, the same AddHours(-3) test used by GetTalkInfo.
        /// Unlike GetTalkInfo, nothing is kept in memory, so once the cache file ages out every
        /// call goes to the HomePage action.
        /// </summary>
        internal static async Task<HomePage> GetHomePage()
        {
            try
            {
                //先讀快取。超過 n 分鐘或快取檔不存在的再讀 API。
                var cacheFileName = string.Format("{0}.json", "HomePage_" + App.talkID);
                HomePage homePage = await GetCacheFile<HomePage>(cacheFileName);
                if (homePage != null && homePage.CreateTime > DateTime.Now.AddHours(-3))                
                    return homePage;                


                var requObj = new HomePageApiRequest { };
                var res = await CallApiAsync<HomePageApiResponse>("HomePage", requObj);
                if (res.Result == true)
                    return res.PageData;
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }        
        }
                
        /// <summary>
        /// Every filter is optional and is passed to the request as given, null included. bgItem
        /// and endItem pick the result window, 1 and 20 by default. The result is the PageData of
        /// the ArticleListPage action, or null on a server failure, when offline or on any
        /// exception.
        /// </summary>
        internal static async Task<ArticleSearchResult> SearchArticle(int[] cats = null,
                                                                      string[] tags = null,
                                                                      int[] years = null,
                                                                      int[] editors = null,
                                                                      string[] keywords = null,
                                                                      DateTime? publicTimeBg = null,
                                                                      DateTime? publicTimeEnd = null,
                                                                      int bgItem = 1,
                                                                      int endItem = 20)
        {
            try
            {
                var requObj = new ArticleSearchApiRequest(cats, tags, years, editors, keywords, publicTimeBg, publicTimeEnd,
                                                          bgItem, endItem);
                var res = await CallApiAsync<ArticleSearchApiResponse>("ArticleListPage", requObj);
                if (res.Result == true)
                    return res.PageData;
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch and returns CallApiAsync's result unchanged. That is null when offline,
        /// otherwise a response whose Result reports success. An exception thrown while building
        /// the request object reaches the caller.
        /// </summary>
        internal static async Task<AddArticleSubscriptionApiResponse> AddArticleSubscription(ArticleSubscription newSub)
        {
            var requObj = new AddArticleSubscriptionApiRequest(newSub);                
            return await CallApiAsync<AddArticleSubscriptionApiResponse>("AddArticleSubscribe", requObj);
        }

        /// <summary>
        /// Returns the whole response only when Result is true; otherwise it returns null, so the
        /// server's error message does not reach the caller.
        /// </summary>
        internal static async Task<ArticleSubscribesApiResponse> GetArticleSubscriptions(int bgItem = 1,
                                                                                         int endItem = 20)
        {
            try
            {
                var requObj = new ArticleSubscribesApiRequest(bgItem, endItem);
                var res = await CallApiAsync<ArticleSubscribesApiResponse>("ArticleSubscribeList", requObj);
                if (res.Result == true)
                    return res;
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns only the ArticleSubscribe member of a successful ArticleSubscribePage reply, and
        /// null in every other case.
        /// </summary>
        internal static async Task<ArticleSubscription> GetArticleSubscription(int subscribeID)
        {
            try
            {
                var requObj = new ArticleSubscribeApiRequest(subscribeID);
                var res = await CallApiAsync<ArticleSubscribeApiResponse>("ArticleSubscribePage", requObj);
                if (res.Result == true)
                    return res.ArticleSubscribe;
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Gives false both when the server rejects the call and when offline, where reading Result
        /// on a null response ends in the catch.
        /// </summary>
        internal static async Task<bool> SetArticleSubscribeViewed(int subscribeID)
        {
            try
            {
                var requObj = new ArticleSubscribeViewedApiRequest(subscribeID);
                var res = await CallApiAsync<ApiResponse>("ArticleSubscribeViewed", requObj);

                return res.Result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the full response, including a failed one, so callers can show its messages.
        /// When offline, CallApiAsync gives null and that null is returned directly.
        /// </summary>
        internal static async Task<ApiResponse> DeleteArticleSubscription(int subscribeID)
        {
            try
            {
                var requObj = new ArticleSubscribeDeleteApiRequest(subscribeID);

                return await CallApiAsync<ApiResponse>("DeleteArticleSubscribe", requObj);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
                
        /// <summary>
        /// Passes the response through even when Result is false, and null when offline. Callers
        /// must check both before using the list.
        /// </summary>
        internal static async Task<TalkNotificationSearchApiResponse> SearchTalkNotification(int bgItem = 1, int endItem = 20)
        {
            try
            {                
                var requObj = new TalkNotificationSearchApiRequest(bgItem, endItem);
                var res = await CallApiAsync<TalkNotificationSearchApiResponse>("TalkNotificationList", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the PageData of a successful TalkNotificationPage reply for the given kind and
        /// ID, and null in every other case.
        /// </summary>
        internal static async Task<TalkNotification> GetTalkNotification(string notifyKind, int notifyID)
        {
            try
            {
                var requObj = new TalkNotificationApiRequest(notifyKind, notifyID);
                var res = await CallApiAsync<TalkNotificationApiResponse>("TalkNotificationPage", requObj);
                if (res.Result == true)
                    return res.PageData;
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Passes the WebLoginCreate response through unchanged: a response with Result false on
        /// failure, or null when offline.
        /// </summary>
        internal static async Task<WebLoginCreateApiResponse> WebLoginCreate()
        {
            try
            {
                var requObj = new WebLoginCreateApiRequest();

                var res = await CallApiAsync<WebLoginCreateApiResponse>("WebLoginCreate", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the given loginID to the WebLoginGet action and passes the response through, with
        /// null when offline.
        /// </summary>
        internal static async Task<WebLoginGetApiResponse> WebLoginGet(string loginID)
        {
            try
            {
                var requObj = new WebLoginGetApiRequest(loginID);

                var res = await CallApiAsync<WebLoginGetApiResponse>("WebLoginGet", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the credentials together with a newly built Device object. The response, including
        /// a failed one, is returned as is.
        /// </summary>
        internal static async Task<LoginApiResponse> Login(string email, string password)
        {
            try
            {
                var requObj = new LoginApiRequest
                {
                    EMail = email,
                    Password = password,
                    Device = new Device { }
                };

                var res = await CallApiAsync<LoginApiResponse>("Login", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Forwards the Facebook profile fields to the FacebookLogin action and returns the
        /// response unchanged.
        /// </summary>
        internal static async Task<FacebookLoginApiResponse> FacebookLogin(string facebookID, string name, string sex, string eMail)
        {
            try
            {
                var requObj = new FacebookLoginApiRequest(facebookID, name, sex, eMail);
                var res = await CallApiAsync<FacebookLoginApiResponse>("FacebookLogin", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a RegistrationApiRequest from the member fields and returns the server's
        /// response, including any failure details.
        /// </summary>
        internal static async Task<RegistrationApiResponse> Registration(string name, string sex, string email, string password,
                                                                         string phone, int addrZipID, string addr)
        {
            try
            {
                var requObj = new RegistrationApiRequest(name, sex, email, password, phone, addrZipID, addr);

                var res = await CallApiAsync<RegistrationApiResponse>("Registration", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the email to the ForgetPassword action. The caller gets the response with the
        /// server's messages, or null when offline.
        /// </summary>
        internal static async Task<ApiResponse> ForgetPassword(string email)
        {
            try
            {
                var requObj = new ForgetPasswordApiRequest(email);

                var res = await CallApiAsync<ApiResponse>("ForgetPassword", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Like Login, attaches a newly built Device object to the request so the server receives
        /// it with the logout.
        /// </summary>
        internal static async Task<LogoutApiResponse> Logout()
        {
            try
            {
                var requObj = new LogoutApiRequest
                {
                    Device = new Device { }
                };

                var res = await CallApiAsync<LogoutApiResponse>("Logout", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The action name sent is "MemberInfoNo", not the method name. Only the string here has to
        /// match what the server expects.
        /// </summary>
        internal static async Task<RefreshMemberInfoApiResponse> RefreshMemberInfo()
        {
            try
            {
                var requObj = new RefreshMemberInfoApiRequest();

                var res = await CallApiAsync<RefreshMemberInfoApiResponse>("MemberInfoNo", requObj);
                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the DeviceInfoNo action and returns its response unchanged.
        /// </summary>
        internal static async Task<RefreshDeviceInfoApiResponse> RefreshDeviceInfo()
        {
            try
            {
                var requObj = new RefreshDeviceInfoApiRequest();
                var res = await CallApiAsync<RefreshDeviceInfoApiResponse>("DeviceInfoNo", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        
        /// <summary>
        /// The only public action wrapper. It posts the push-notification token to
        /// DevicePnsRegistration and returns the response, or null when offline.
        /// </summary>
        public static async Task<ApiResponse> RegisterDevicePns(string token)
        {
            try
            {
                var requObj = new DevicePnsRegistrationApiRequest(token);

                var res = await CallApiAsync<ApiResponse>("DevicePnsRegistration", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string for a server failure, for no network (via the catch when Result
        /// is read on null) and for any exception. A non-empty string means the call succeeded.
        /// </summary>
        internal static async Task<string> GetShoppingOrderUri(string orderID, ShoppingOrderActionEnum action)
        {
            try
            {
                MemShoppingOrderUriApiRequest requObj = new MemShoppingOrderUriApiRequest(orderID, action);
                
                var res = await CallApiAsync<MemShoppingOrderUriApiResponse>("MemShoppingOrderUri", requObj);
                if (res.Result == false)                                    
                    return "";

                return res.ShoppingOrderUri;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Failure results are uneven here. A server failure, including the failure object from
        /// CallApiAsync's catch, returns null. Being offline makes res null, reading Result throws,
        /// and the catch returns a non-null response with Result false and the exception message.
        /// Callers must handle both null and Result false.
        /// </summary>
        internal static async Task<TsAuctionListApiResponse> GetTsDisplayAuctions(string keyword, string orderBy, int pageSize, int page, DateTime viewingTime)
        {
            try
            {
                var requObj = new TsDisplayAuctionListApiRequest(keyword, orderBy, pageSize, page, viewingTime);
                var res = await CallApiAsync<TsAuctionListApiResponse>("GetTsDisplayAuctions", requObj);
                
                if (res.Result == false)
                    return null;

                return res;
            }
            catch (Exception ex)
            {
                return new TsAuctionListApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }

        /// <summary>
        /// Follows the same pattern as GetTsDisplayAuctions: null for a server failure, and an
        /// error response when offline or on an exception.
        /// </summary>
        internal static async Task<TsAuctionListApiResponse> GetTsMyBiddingAuctions(string keyword, int pageSize, int page)
        {
            try
            {                
                var requObj = new TsMyAuctionListApiRequest(keyword, pageSize, page);
                var res = await CallApiAsync<TsAuctionListApiResponse>("GetTsMyBiddingAuctions", requObj);

                if (res.Result == false)
                    return null;

                return res;
            }
            catch (Exception ex)
            {
                return new TsAuctionListApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }

        /// <summary>
        /// Same request type and failure handling as GetTsMyBiddingAuctions, but sent to the
        /// favorites action.
        /// </summary>
        internal static async Task<TsAuctionListApiResponse> GetTsMyFavoriteAuctions(string keyword, int pageSize, int page)
        {
            try
            {
                var requObj = new TsMyAuctionListApiRequest(keyword, pageSize, page);
                var res = await CallApiAsync<TsAuctionListApiResponse>("GetTsMyFavoriteAuctions", requObj);

                if (res.Result == false)
                    return null;

                return res;                
            }
            catch (Exception ex)
            {
                return new TsAuctionListApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }

        /// <summary>
        /// Reads from App.talkShoppingFileWebUrl rather than App.cacheFileUri. Auction 42, for
        /// example, gives "{talkShoppingFileWebUrl}/CacheNotDelete/AuctionDetail_42.json". It
        /// returns null when offline or on any HTTP or JSON failure.
        /// </summary>
        internal static async Task<TsAuctionDetail> GetAuctionCacheFile(int auctionID)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return null;

                var cacheFileUri = string.Format( "{0}/CacheNotDelete/AuctionDetail_{1}.json", App.talkShoppingFileWebUrl, auctionID);
                var res = await _client.GetAsync(cacheFileUri);
                res.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<TsAuctionDetail>(await res.Content.ReadAsStringAsync());

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the server reports failure, and a Result false response carrying the
        /// exception message when offline or on an exception.
        /// </summary>
        internal static async Task<TsMemberBidInfoApiResponse> GetTsMemberBidInfo(int auctionID)
        {
            try
            {                
                var requObj = new TsMemberBidInfoApiRequest(auctionID);
                var res = await CallApiAsync<TsMemberBidInfoApiResponse>("GetTsMemberBidInfo", requObj);

                if (res.Result == false)
                    return null;

                return res;
            }
            catch (Exception ex)
            {
                return new TsMemberBidInfoApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }

        /// <summary>
        /// Returns the response as is, including a failed one. When offline, res is null and no
        /// property is read, so null is returned rather than the error object in the catch.
        /// </summary>
        internal static async Task<ApiResponse> BidTsAuction(int auctionID, int bidPrice)
        {
            try
            {                
                var requObj = new TsAuctionBidApiRequest(auctionID, bidPrice);
                var res = await CallApiAsync<ApiResponse>("BidTsAuction", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return new ApiResponse                
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }

        /// <summary>
        /// Same shape as BidTsAuction: the server response is passed through, null when offline,
        /// and a failure object only if an exception escapes.
        /// </summary>
        internal static async Task<ApiResponse> GetTsAuctionBidTip(int auctionID)
        {
            try
            {                
                var requObj = new TsAuctionBidTipApiRequest(auctionID);
                var res = await CallApiAsync<ApiResponse>("GetTsAuctionBidTip", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return new ApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }

        /// <summary>
        /// Passes the order form response through unchanged; it is null when offline.
        /// </summary>
        internal static async Task<TsBidMemberOrderFormDataApiResponse> GetTsBidMemberOrderFormData(int auctionID)
        {
            try
            {                
                var requObj = new TsBidMemberOrderFormDataApiRequest(auctionID);
                var res = await CallApiAsync<TsBidMemberOrderFormDataApiResponse>("GetTsBidMemberOrderFormData", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return new TsBidMemberOrderFormDataApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };                
            }
        }

        /// <summary>
        /// The payment, buyer and invoice fields are forwarded to TsAddBidMemberOrderApiRequest.
        /// The response, including a failed one, is returned unchanged, or null when offline.
        /// </summary>
        internal static async Task<TsAddBidMemberOrderApiResponse> AddTsAddBidMemberOrder(int auctionID, string paymentMethod,
                                                                                          string buyerName, string buyerSex, string buyerEMail, string buyerPhone,
                                                                                          string buyerAddrCountryOrArea, int? buyerAddrZipID, string buyerAddr,
                                                                                          int invoiceKind, string invoiceTitle, string invoiceVatNumber)
        {
            try
            {                
                var requObj = new TsAddBidMemberOrderApiRequest(auctionID, paymentMethod,
                                                                buyerName, buyerSex, buyerEMail, buyerPhone, buyerAddrZipID, buyerAddr,
                                                                invoiceKind, invoiceTitle, invoiceVatNumber);
                var res = await CallApiAsync<TsAddBidMemberOrderApiResponse>("AddTsAddBidMemberOrder", requObj);

                return res;
            }
            catch (Exception ex)
            {
                return new TsAddBidMemberOrderApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };                
            }
        }

        /// <summary>
        /// Returns null when the server refuses the add. When offline, reading Result throws and a
        /// Result false response comes back instead.
        /// </summary>
        internal static async Task<ApiResponse> AddTsAuctionToFavorites(int auctionID)
        {
            try
            {
                var requObj = new TsAuctionFavoriteApiRequest(auctionID);
                var res = await CallApiAsync<ApiResponse>("AddTsAuctionToFavorites", requObj);

                if (res.Result == false)
                    return null;

                return res;
            }
            catch (Exception ex)
            {
                return new ApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };                
            }
        }

        /// <summary>
        /// Same request type and uneven failure handling as AddTsAuctionToFavorites, sent to the
        /// remove action.
        /// </summary>
        internal static async Task<ApiResponse> RemoveTsAuctionFromFavorites(int auctionID)
        {
            try
            {
                var requObj = new TsAuctionFavoriteApiRequest(auctionID);
                var res = await CallApiAsync<ApiResponse>("RemoveTsAuctionFromFavorites", requObj);

                if (res.Result == false)
                    return null;

                return res;                
            }
            catch (Exception ex)
            {
                return new ApiResponse
                {
                    Result = false,
                    ErrMsg = ex.Message,
                    CustErrMsg = "系統發生錯誤！"
                };
            }
        }
                      
        /// <summary>
        /// Reads only the AppOnlySumm_{talkID}.json cache file, with no age check and no API
        /// fallback. The result is null whenever that file cannot be fetched or parsed.
        /// </summary>
        internal static async Task<AppOnlySumm> GetAppOnlySumm()
        {
            try
            {
                var cacheFileName = string.Format("{0}.json", "AppOnlySumm_" + App.talkID);
                return await GetCacheFile<AppOnlySumm>(cacheFileName);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
