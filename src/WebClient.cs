/*
 * Wraps a Unity WWW request to a game server API. It builds signed POST requests and drives each
 * response through a retry state machine. The static factories Get, Post and CallApi add query
 * counters, the session id and a retry budget. The caller then runs one coroutine: Download or
 * ResponseApi for a plain poll with a stall timeout, or WaitAPIResponse. WaitAPIResponse decodes
 * the body on a worker thread, parses it with MiniJSON, reacts to the "res" code and may rebuild
 * the request through retryWWW. The worker thread and the coroutine share _decodedText and
 * jsonData, and the coroutine reads them only after the thread has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Threading;

public class WebClient : IDisposable
{
    //
	//	WWW Member Variable
	//
	public float	progress;
	
	/// <summary>
	/// Replaced by retryWWW on every retry; all property getters below treat null as no request.
	/// </summary>
	private WWW		_www;
	private WWWForm	_form;
	/// <summary>
	/// Body text after optional gzip decoding; the text property prefers it over the raw WWW text.
	/// </summary>
	private string	_decodedText;
	/// <summary>
	/// Session id seen when the request was made; WaitAPIResponse compares it with the live one to
	/// tell whether a new login happened since. Get leaves it null.
	/// </summary>
	private string  _sid;
	/// <summary>
	/// Counts automatic retries across calls on this instance; reset to zero once the retry-only
	/// popup has been shown.
	/// </summary>
	private int		_curAutoRetry;
    private byte[]  _nature;
	
	//
	//	Manage Member Variable
	//
	private bool	disposed = false;
	private bool	_bTimeout;
	
	/// <summary>
	/// Parsed response; for any nonzero result code setAPIResponseError replaces it with a
	/// dictionary holding only "res".
	/// </summary>
	public object	jsonData;
	private	Thread	zipWorker;
	private	Thread	sumWorker;
	
	/// <summary>
	/// Copied from ErrorRetry by the factories; WaitAPIResponse reads a negative value as unlimited
	/// retries.
	/// </summary>
	private int		_retryNum;
	/// <summary>
	/// Set to 2 at the start of WaitAPIResponse, so the third ERR_UNKNOWN reply in one call aborts
	/// instead of retrying.
	/// </summary>
	private int		_processingRetry;

	private DP_RESULT	_APIResult;
	private int			_ErrorCode;
	private string		_ErrorDesc;
	private string		_ErrorMsg;
	private string		_CustomErrorMsg;
	
	/// <summary>
	/// States of the WaitAPIResponse loop; CheckResponse4 is never entered there.
	/// </summary>
	private enum	DownloadStep	{GetWWW, TimeoutDialog, CheckResponse, CheckResponse2, CheckResponse3, CheckResponse4, CheckResponse5, ResponseErrDialog, WaitDialog, Done};
	private enum	DialogChoice	{WAIT, YES, NO};
    //threshold second
	private float	TIMEOUT_TIME	= 30.0f;
    /// <summary>
    /// Pause in seconds before the error dialog after an ERR_UNKNOWN reply.
    /// </summary>
    private float PROCESSING_WAITTIME = 10.0f;
	private float	RELOGIN_WAITTIME = 2.0f;
	//
	//	WWW Method
	//
	//single url
	public WebClient(string host, string path)
	{
		// GET form: no headers or signature, just the concatenated URL.
		_www = new WWW(host + path);
		_form = null;
		progress = 0;
		_bTimeout = false;
		_decodedText = null;
	}

	public WebClient(string host, string path, WWWForm form)
	{
		// A null form becomes empty so the signature and headers can still be built; the "nature"
		// field is added before form.data is read, so it is both sent and covered by the "nat"
		// header.
		if (form == null) form = new WWWForm();
		//create nature and put in form field
		form.AddField("nature", createSignature(path, form, false));

		
		Hashtable headers = form.headers;
		string sid = CurrentSID();
		headers["Accept-Encoding"] = "identity";
		headers["AppVersion"] = AppInit.appVersion;
		headers["Cookie"] = "sid=" + sid;
		headers["Platform"] = ApolloUtil.PlatformID;
		headers["Device"] = ApolloUtil.DeviceID;
		headers["user-agent"] = AppInit.userAgent;

        // Unlike "nature", this signature covers host and path, keeps the timestamp parameter and
        // goes through CreateHMACSHA1Signature.
        headers["nat"] = CreateHMACSHA1Signature(createSignature(host + path, form, true));
		_form = form;
		// form.data is read here, after every field has been added; fields added later would not
		// be sent.
		_www = new WWW(host + path, _form.data, headers);
		progress = 0;
		_bTimeout = false;
		_decodedText = null;
	}
	
	public void Dispose()
	{
		// The finalizer is suppressed first; the flag in Dispose(bool) makes repeated calls do
		// nothing.
		GC.SuppressFinalize(this);
		Dispose(true);
	}

	~WebClient()
	{
		Dispose(false);
	}

	/// <summary>
	/// Only the explicit path disposes _www; the finalizer path only sets the flag and leaves _www
	/// alone.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposed) return;
		
		disposed = true;
		if (disposing)
		{
			_www.Dispose();
			_www = null;
		}
	}

	protected void ThrowExceptionIfDisposed()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}
	}
	
	private void InitializeDisposeFinalizePattern()
	{
		disposed = false;
	}
	
	// key val for create signature On a dictionary.
	class SignParam
	{
		public string key;
		public string val;
	}
	/// <summary>
	/// Orders by key and breaks ties by value, so repeated keys still sort in a fixed order.
	/// </summary>
	class SignParamComp : IComparer<SignParam>
	{
		//compareTo. only if key settled.return string.compare(a.val, b.val)
		public int Compare(SignParam a, SignParam b)
		{
			if (a.key == b.key)
				return String.Compare(a.val, b.val);
			return String.Compare(a.key, b.key);
		}
	}
	
	/// <summary>
	/// Builds the canonical parameter string. The query part of path and the form body are joined
	/// with '&amp;' and split into key=value pairs. Pairs with no '=' are dropped, and "timestamp"
	/// is dropped unless withTimeStamp is set. The rest are sorted by SignParamComp and rejoined.
	/// Example: path "a?uid=2&amp;timestamp=9" with form "x=3" gives "uid=2&amp;x=3" without the
	/// timestamp and "timestamp=9&amp;uid=2&amp;x=3" with it.
	/// </summary>
	private string createSignature(string path, WWWForm form, bool withTimeStamp)
	{

		string[] strs = path.Split(new char[]{'?'});
		string args = strs.Length > 1? strs[1]:string.Empty;
		
		ASCIIEncoding encoding = new ASCIIEncoding();
		// The form body is decoded as ASCII; an empty form adds nothing and no extra '&'.
		string formdata = encoding.GetString(form.data);
		var argsStr = args + (formdata == string.Empty?string.Empty:"&"
			 + formdata);
		 	var argsList = argsStr.Split(new char[]{'&'});

		//parse query string args for signature
		if (argsList.Length <= 0) return string.Empty;
		int count = 0;
		SignParam[] signatureParams = new SignParam[argsList.Length];
		foreach (var arg in argsList)
		{
			SignParam param = new SignParam();
			var keyAndVal = arg.Split(new char[]{'='});
			if (keyAndVal.Length < 2) continue;
			//eg: uid=2836
			param.key = keyAndVal[0];
			param.val = keyAndVal[1];
			//if signature doesn't need to put time stamp
			if (withTimeStamp == false && param.key == "timestamp")
			{
				Array.Resize(ref signatureParams, argsList.Length -1);
				continue;
			}
			//add sign		 
			signatureParams[count++] = param;
		}
		// Trims the array to the pairs actually kept, dropping the null slots left by skipped
		// entries.
		Array.Resize(ref signatureParams, count);
		
		Array.Sort(signatureParams,new SignParamComp());

		string sig = string.Empty;
		for (int i = 0; i < signatureParams.Length; i++)
		{
			var param = signatureParams[i];
			var str = param.key + "=" + param.val;

			if (i > 0)sig += "&";
			sig += str;
		}
    	return sig;
	}
	
	//signature with sha1
	public string CreateHMACSHA1Signature(string originalSignature)
	{
		// Appends '&' to the canonical string before the native HMAC-SHA1 call.
		return NativePlugin.HMACSHA1("YOUR_HMAC_SECRET_KEY", originalSignature + "&");
	}
	
	/// <summary>
	/// Replaces the whole form with one "crypt_data" field holding the UTF-8 form body passed
	/// through rijndael.AES_encrypt.
	/// </summary>
	private WWWForm EncryptData(WWWForm form)
	{
		WWWForm encryptedForm = new WWWForm();
		UTF8Encoding encoding = new UTF8Encoding();
		string formData = encoding.GetString(form.data);
		encryptedForm.AddField("crypt_data", rijndael.AES_encrypt(formData));
		return encryptedForm;
	}
	
	private byte[] DecryptData(string data)
	{
		return rijndael.AES_decrypt(data);
	}
	
	/// <summary>
	/// Polls once per frame until done or failed. The stall timer resets whenever progress changes,
	/// so only 30 s with no progress, or a lost network, sets _bTimeout and ends early. Steady
	/// progress for 60 s never times out.
	/// </summary>
	public IEnumerator Download()
	{
		float time = 0.0f;
		while (!_www.isDone && !WWWExtentions.hasError(_www))
		{
			if (NativePlugin.IsConnectNetwork() == false)
			{
				_bTimeout = true;
				yield break;
			}
			if (progress == _www.progress)
			{
				time += Time.deltaTime;
				if (time > TIMEOUT_TIME)
				{
					_bTimeout = true;
					yield break;
				}
			}
			else
			{
				progress = _www.progress;
				time = 0.0f;
			}
			yield return null;
		}
		// Text is decoded only after a successful finish; after a timeout _decodedText stays null.
		if (!WWWExtentions.hasError(_www))
			_decodedText = getResponseText(_www);
	}

	/// <summary>
	/// Same polling as Download, but it tests _www.error directly and also parses the text into
	/// jsonData.
	/// </summary>
	public IEnumerator ResponseApi()
	{
		float time = 0.0f;
		while (!_www.isDone && _www.error == null)
		{
			if (NativePlugin.IsConnectNetwork() == false)
			{
				_bTimeout = true;
				yield break;
			}
			if (progress == _www.progress)
			{
				time += Time.deltaTime;
				if (time > TIMEOUT_TIME)
				{
					_bTimeout = true;
					yield break;
				}
			}
			else
			{
				progress = _www.progress;
				time = 0.0f;
			}
			yield return null;
		}
        if (_www.error == null) {
            _decodedText = getResponseText(_www);
        }
		
		jsonData = MiniJSON.Json.Deserialize(_decodedText);
	}

	/// <summary>
	/// A timeout takes precedence; any other WWW error is reported as ERR_NOT_FOUND.
	/// </summary>
	public DP_RESULT getLastError()
	{
		if (_bTimeout) return DP_RESULT.ERR_TIMEOUT;
		else if (!WWWExtentions.hasError(_www)) return DP_RESULT.OK;
		else return DP_RESULT.ERR_NOT_FOUND;
	}
	
	public static string	getResponseText(WWW www)
	{
		
		if (WWWExtentions.hasError(www))
		{
			return null;
		}
		
		//解壓
		byte[] buffer = GZip.check(www);
		if (buffer != null)
		{
			byte[] decompressedBuffer = null;
			try
			{
				decompressedBuffer = Ionic.Zlib.GZipStream.UncompressBuffer(buffer);
			}
			catch (Exception e)
			{
				//gzip解壓失敗
				DebugUtils.LogError("WebClient.getResponseText() Exception: " + e.ToString());
				return null;
			}
			if (decompressedBuffer != null)
			{
				string decodedText = Encoding.UTF8.GetString(decompressedBuffer);
				return decodedText;
			}
		}
		return www.text;
	}

	/// <summary>
	/// Appends "cnt" (milliseconds since DataManager.unixEpoch, in hexadecimal) and "timestamp"
	/// (server time in ms); file URLs are left alone. Example: "api/x?uid=5" becomes
	/// "api/x?uid=5&amp;cnt=&lt;hex&gt;&amp;timestamp=&lt;ms&gt;".
	/// </summary>
	public static void addTimeCount(ref string url, bool isGet)
	{

		//////////////////////////////////////////////////////
		// exception
		if( url.Contains("file://") ) 
			return; 
		
		
		////////////////////////////////////////////////////
		//	implement
		
		//	url parse
		//
		int last = url.Length - 1;			
		
		// An empty URL only gets "?", without the counter or timestamp.
		if( last == -1)
		{
			url = url + "?";
		}
		else
		{
			int lastAmpersand = url.LastIndexOf( '&', last );
			int lastQuestion = url.LastIndexOf( '?', last );
			
			// A URL without '?' starts a query. One whose last character isn't '&' gets a
			// separator, so "x?" becomes "x?&cnt=...", while "x?a=1&" gets nothing added before
			// "cnt".
			if( lastQuestion == -1 )
				url = url + "?";
			else if( last != lastAmpersand )
				url = url + "&";
		
			//       
			//	CNT --> FirstAccess parm
			string base10Str = Convert.ToString((System.DateTime.UtcNow.Ticks-DataManager.unixEpoch.Ticks)/10000, 16);
			url = url + "cnt=";
			url = url + base10Str;
			//timestamp 
			url = url + "&timestamp=";
			url = url + DataManager.getServerTimeMsec().ToString();
		}
	}
	
	public bool hasError()
	{
		return WWWExtentions.hasError(_www);
	}

	/// <summary>The session's id, "INVALID" before a session exists.</summary>
	static string CurrentSID()
	{
		return DataManager.session == null ? "INVALID" : DataManager.session.getSID();
	}

	/// <summary>
	/// Adds the counter parameters; unlike Post and CallApi, _sid is left unset.
	/// </summary>
	public static WebClient Get(string host, string url, ErrorRetry retryNum)
	{
	
		WebClient.addTimeCount( ref url, true );
		

		WebClient web = new WebClient(host, url);
		web._retryNum = (int)retryNum;
				
		return web;
	}
	
	public static WebClient Post(string host, string url, WWWForm form, ErrorRetry retryNum)
	{
		
		WebClient.addTimeCount( ref url, false );
		
		
		WebClient web = new WebClient(host, url, form);
		web._sid = CurrentSID();
		web._retryNum = (int)retryNum;
				
		return web;
	}
	
	/// <summary>
	/// Unlike Get and Post, the path is used as given, without cnt or timestamp.
	/// </summary>
	public static WebClient CallApi(string host, string path, ErrorRetry retryNum) 
	{
		WebClient web = new WebClient(host, path);
		web._sid = CurrentSID();
		web._retryNum = (int)retryNum;
		return web;
	}
	
	public void SetCustomErrorMessage(string msg)
	{
		_CustomErrorMsg = msg;
	}
	/// <summary>
	/// Rebuilds the request for a retry. Per-request state is cleared, and the timestamp value in
	/// the URL is replaced by the current server time. For a POST the headers and "nat" signature
	/// are recomputed with the current session id, while the "nature" form field keeps its value
	/// from the constructor.
	/// </summary>
	private void retryWWW(string url)
	{
		progress = 0;
		_decodedText = null;
		_bTimeout = false;
		_www = null;
		//update time
		url = Regex.Replace(url, "timestamp?=[0-9]+", "timestamp=" + DataManager.getServerTimeMsec().ToString());

		if (_form != null)
		{
			Hashtable headers = _form.headers;
			string sid = CurrentSID();
			headers["Accept-Encoding"] = "identity";
			headers["AppVersion"] = AppInit.appVersion;
			headers["Cookie"] = "sid=" + sid;
			headers["Platform"] = ApolloUtil.PlatformID;
			headers["Device"] = ApolloUtil.DeviceID;
			headers["user-agent"] = AppInit.userAgent;
            
            headers["nat"] = CreateHMACSHA1Signature(createSignature(url, _form, true));
			_www = new WWW(url, _form.data, headers);
		}
		else
			_www = new WWW(url);
	}


	/// <summary>
	/// Returns true for the four codes that send the player back. The message is set only when
	/// AppInit.serverErrorMsg is still empty, so the first message stays.
	/// </summary>
	public static bool isServerError(DP_RESULT result)
	{
		switch (result)
		{
		case DP_RESULT.ERR_API_INVALID_SESSION:
			if (AppInit.serverErrorMsg == string.Empty)
        			AppInit.serverErrorMsg = Localization.instance.Get("ID_MSG_SESSION_ERROR");
			return true;
		case DP_RESULT.ERR_API_INVALID_VERSION:
			if (AppInit.serverErrorMsg == string.Empty)
        			AppInit.serverErrorMsg = StrFormat.Replace( Localization.instance.Get("ID_MSG_APP_VERSION_UPDATED"), AppInit.StoreName);
			return true;
		case DP_RESULT.ERR_API_MAINTENANCE:
			if (AppInit.serverErrorMsg == string.Empty)
        			AppInit.serverErrorMsg = Localization.instance.Get("ID_MSG_MAINTENANCE");
			return true;
		case DP_RESULT.ERR_USER_BAN:
			if (AppInit.serverErrorMsg == string.Empty)
        			AppInit.serverErrorMsg = Localization.instance.Get("ID_MSG_BLOCK_USER");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True for -99 to -91 inclusive.
	/// </summary>
	public static bool isServerMessage(int res)
	{
		//交由視窗自行判斷
		if(-90 > res && -100 < res)
			return true;
		return false;
	}
	
	/// <summary>
	/// True for -99 to -1 and for ERR_UNKNOWN. WaitAPIResponse tests isServerMessage first, so
	/// codes from -99 to -91 never reach this check there.
	/// </summary>
	private bool isResponseError(int res)
	{
		if (-100 < res && res < 0)
			return true;
		if (res == (int)DP_RESULT.ERR_UNKNOWN)
			return true;
		return false;
	}
	
	/// <summary>
	/// Drives one API call through DownloadStep states, one state per frame. GetWWW polls the
	/// download, the CheckResponse states decode and interpret the reply, and the dialog states
	/// decide on a retry. Done or a yield break ends the coroutine. With processException set,
	/// fatal replies throw "ReturnToTitle" out of the coroutine. showErrorPopup decides whether
	/// failures ask the player or retry silently.
	/// </summary>
	public IEnumerator WaitAPIResponse(bool processException, bool showErrorPopup = true, bool useCrypt = true)
	{
		float	wwwTimeout = TIMEOUT_TIME;
		string FatalErrorMsg = Localization.instance.Get("ID_MSG_FATA_ERROR");
		
		int retryNum = _retryNum;
		if (retryNum < 0)
			retryNum = int.MaxValue;
		_processingRetry = 2;
		
		int response = 0;
		bool sumError = false;
		bool isErrorPopup = showErrorPopup;
		float downElapse = 0.0f;
		DownloadStep step = DownloadStep.GetWWW;
		DialogChoice _dlgChoice = DialogChoice.WAIT;
		
		Dictionary<string, object>	result = null;
		
		while (step != DownloadStep.Done)
		{
			//避免Loop Memory Warning
			yield return null;
		
			switch (step)
			{
			case DownloadStep.GetWWW:
				// Defaults for a request that never produces a reply; they are replaced when an
				// error or result code is set.
				_APIResult = DP_RESULT.ERR_UNKNOWN;
				_ErrorCode = (int)_APIResult;
				_ErrorDesc="Unknown Error";
				_ErrorMsg=Localization.instance.Get("ID_MSG_SERVER_CONNECT_FAIL")+ Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC1")+ Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC2");
				downElapse = 0.0f;
				while (!_www.isDone && !WWWExtentions.hasError(_www))
				{
					if (NativePlugin.IsConnectNetwork() == false)
					{
						setAPIResponseError(DP_RESULT.ERR_NETWORK_OFFLINE, null);
						step = DownloadStep.ResponseErrDialog;
						_dlgChoice = DialogChoice.WAIT;
						break;
					}
					if (progress == _www.progress)
					{
						downElapse += Time.deltaTime;
						// Stall limit; grows by one second per retry in WaitDialog.
						if (downElapse > wwwTimeout)
						{
							step = DownloadStep.TimeoutDialog;
							break;
						}
					}
					else
					{
						progress = _www.progress;
						downElapse = 0.0f;
					}
					yield return null;
				}
				
				//DownloadStep.TimeoutDialog或結果錯誤都應該跳過
				if (_www.isDone && step == DownloadStep.GetWWW)
				{
					step = DownloadStep.CheckResponse;
				}
				break;
				
				
			
			case DownloadStep.TimeoutDialog:
				setAPIResponseError(DP_RESULT.ERR_TIMEOUT, null);
				step = DownloadStep.WaitDialog;
				_dlgChoice = DialogChoice.WAIT;
				// Shared with ResponseErrDialog. With no retries left it gives up, and on the last
				// retry it asks the player. Otherwise it retries automatically, showing a
				// retry-only popup each time _curAutoRetry passes limit_request_fail. Example:
				// retryNum 3 with popups retries twice silently and asks on the third failure.
				if (retryNum == 0)
				{
					_dlgChoice = DialogChoice.NO;
				}
				else if (isErrorPopup && retryNum == 1)
				{
					SequenceManager.SetErrorWindow(delegate(bool ret)
					{
						// Giving up while a custom message is set shows a second dialog, where the
						// first button keeps the give-up and the second turns it back into a
						// retry.
						if (false == ret && (null != _CustomErrorMsg))
						{
							SequenceManager.SetErrorWindow(delegate(bool r2)
							{
								_dlgChoice = r2 ? DialogChoice.NO : DialogChoice.YES;
							}, _CustomErrorMsg, Localization.instance.Get("ID_UI_YES"), Localization.instance.Get("ID_UI_NO"));
						}
						else
						{
							_dlgChoice = ret? DialogChoice.YES : DialogChoice.NO;
						}
					}, _ErrorMsg + _ErrorDesc, Localization.instance.Get("ID_UI_RETRY"), Localization.instance.Get("ID_UI_GIVEUP"));
				}
				else
				{
					retryNum--;
					if (isErrorPopup == false)
					{
						_dlgChoice = DialogChoice.YES;
					}
					else
				    {
						if(++_curAutoRetry > DataManager.environment.limit_request_fail)
						{
							_curAutoRetry = 0;
							SequenceManager.SetErrorWindow(delegate(bool ret)
							{
								_dlgChoice = DialogChoice.YES;
							}, _ErrorMsg + _ErrorDesc, Localization.instance.Get("ID_UI_RETRY"), null);
						}
						else
							_dlgChoice = DialogChoice.YES;
					}
				}
				break;
				
			case DownloadStep.CheckResponse:
				if (WWWExtentions.hasError(_www))
				{
					DebugUtils.LogError("WWW Error:" + _www.error + "\nURL:" + _www.url);
					setAPIResponseError(DP_RESULT.ERR_NOT_FOUND, _www.error);
					step = DownloadStep.ResponseErrDialog;
				}
				else
				{
					// When GZip.check finds no compressed body, the text is used as is and the
					// worker only parses it.
					byte[] buffer = GZip.check(_www);
					_decodedText = null;
					if (buffer == null)
					{
						_decodedText = _www.text;
					}
					
					// Raw bytes handed to the worker, which may XOR this array before decoding it
					// again.
					byte[] responseBinaryBytes = _www.bytes;
					
					DebugUtils.Assert(zipWorker == null, "worker1 val MustBe null");

					// The worker decompresses and parses off the main thread. If no JSON comes
					// out, it XORs the first 80 bytes at most with the session's DecryptData key,
					// repeating the key. It then gunzips when the first two bytes call for it, or
					// reads plain UTF-8, and parses again. It writes _decodedText and jsonData,
					// which the coroutine reads only once CheckResponse2 sees the thread has
					// ended.
					zipWorker = new Thread
					(
					 	() =>
					 	{
							if (_decodedText == null)
							{
								//解壓
								byte[] decompressedBuffer = Ionic.Zlib.GZipStream.UncompressBuffer(responseBinaryBytes);
						 		if (decompressedBuffer != null)
						 		{
						 			_decodedText = Encoding.UTF8.GetString(decompressedBuffer);
						 		}
					 		}
					    	jsonData = MiniJSON.Json.Deserialize(_decodedText);
							if (jsonData == null)
							{
								//解密
								byte[] key = DataManager.session.DecryptData;
							    for (int i = 0; i < responseBinaryBytes.Length; i++)
						 		{
									if (i >= 80) break;
							    	responseBinaryBytes[i] = (byte)(responseBinaryBytes[i] ^ key[i % key.Length]);
								}
								
								string decodedText = null;
								//gzip解壓
								if (responseBinaryBytes[0] == 31 && responseBinaryBytes[1] == 139)
								{
									byte[] decompressedBuffer = null;
									try
									{
										decompressedBuffer = Ionic.Zlib.GZipStream.UncompressBuffer(responseBinaryBytes);
										if (decompressedBuffer != null)
										{
											decodedText = Encoding.UTF8.GetString(decompressedBuffer);
										}
									}
									catch (Exception e)
									{
										//gzip解壓失敗
										Debug.LogError(e.ToString());
									}
								}
								else
								{
									decodedText = Encoding.UTF8.GetString(responseBinaryBytes);
								}
								
								
								jsonData = MiniJSON.Json.Deserialize(decodedText);
								Debug.Log(jsonData);
							}
					    }							 
					);
					
					zipWorker.Start();
					Thread.Sleep(0);
					step = DownloadStep.CheckResponse2;
				}
				break;
			case DownloadStep.CheckResponse2:
				// Checked once per frame; clearing zipWorker keeps the Assert above valid on the
				// next attempt.
				if (!zipWorker.IsAlive)
				{
				 	zipWorker = null;
					step = DownloadStep.CheckResponse3;
				}
				break;	
				//
			case DownloadStep.CheckResponse3:
				if (jsonData == null)
				{
					setAPIResponseError(DP_RESULT.ERR_INVALID_RESPONSE, "没有反应");
					step = DownloadStep.ResponseErrDialog;
				}
				else
				{
					// result keeps the full reply for CheckResponse5 even after
					// setAPIResponseError replaces jsonData.
					result = jsonData as Dictionary<string, object>;
					if(!result.ContainsKey("res"))
					{
						setAPIResponseError(DP_RESULT.ERR_RESULT_MISSING, "结果代码错误");
						step = DownloadStep.ResponseErrDialog;
					}
					else
					{
						// An app version from the server that differs from the local one only
						// flags a soft update; the reply is still processed.
						if(result.ContainsKey("aVer"))
						{
							string version = result["aVer"].ToString();
							if( version != AppInit.appVersion )
								AppInit.needSoftUpdate = true;
						}
							
						response = Convert.ToInt32(result["res"]);
						string errMsg = (result.ContainsKey("msg"))? result["msg"].ToString() : "Unknown Error";
						// A zero result is ignored by setAPIResponseError, so a successful reply
						// keeps its full jsonData.
						setAPIResponseError((DP_RESULT)response, errMsg);
						step = DownloadStep.CheckResponse5;
					}
				}
				break;

			case DownloadStep.CheckResponse5:
				// On an invalid session, if a login is running or the session id changed since the
				// request, it waits in 2 s steps. It waits until login has finished and the id
				// differs from _sid, then resends with the new id. Otherwise it falls through and
				// is handled like any other code.
				if (response == (int)DP_RESULT.ERR_API_INVALID_SESSION)
				{
					if(ServerProvider.onLogin || DataManager.session.getSID() != _sid)
					{
						while(true)
						{
						   yield return new WaitForSeconds(RELOGIN_WAITTIME);
						   if(!ServerProvider.onLogin && DataManager.session.getSID() !=_sid)
						   {
						   	 _sid = DataManager.session.getSID() ;
							 break; 
						   }
						}
						// url is the current request URL from the property, read before retryWWW
						// clears _www.
						retryWWW(url);
						step = DownloadStep.GetWWW;
						break;	
					}
				}
				//nowServerTime = result["mVer"]["servertime"]
				int nowServerTime = 0;
				// The "reload" value is passed to CheckForceRelogin.
				if(result.ContainsKey("mVer"))
				{
					Dictionary<string, object>	mVer =  (result["mVer"] as Dictionary<string, object>);
					if(mVer.ContainsKey("servertime"))
						nowServerTime = int.Parse( mVer["servertime"].ToString() );
					if(mVer.ContainsKey("reload"))
        				DataManager.accessor.provider.CheckForceRelogin(int.Parse( mVer["reload"].ToString()));
				}

				// These codes, or a pending soft update, force the popup and take the server's
				// "text" as the player message.
				if (response == (int)DP_RESULT.ERR_API_SAVE_FAIL || response == (int)DP_RESULT.ERR_API_INVALID_VERSION || response == (int)DP_RESULT.GIFTCODE_INVALID_APPVERSION || AppInit.needSoftUpdate)
				{
					isErrorPopup = true;
					if (result.ContainsKey("text") == true)
						AppInit.serverErrorMsg = result["text"].ToString();
				}
				//增加點點鞭服務TIME
				else if (response == (int)DP_RESULT.ERR_API_TIME_ERROR)
				{
					// A time error that carries a server time corrects the clock and resends, and
					// retryWWW puts the new time in the timestamp parameter. Without a server time
					// it falls to the checks at the end.
					if(nowServerTime > 0)
					{
						DataManager.setServerTime(nowServerTime);
						retryWWW(url);
						step = DownloadStep.GetWWW;
						break;
					}
				}
				// STEAL由於配對資料改變重刷物件
				else if (response == (int)DP_RESULT.ERR_MATCH_INCONSISTENT)
				{
					if(nowServerTime > 0)
					{
						DataManager.setServerTime(nowServerTime);
						// The caller receives only the code, and no dialog is shown.
						jsonData = MiniJSON.Json.Deserialize(" { \"res\" : " +(int)DP_RESULT.ERR_MATCH_INCONSISTENT+ "} ");
						step = DownloadStep.Done;
						break;
					}
				}
				//server message
				else if (isServerMessage(response))
				{
					if (result.ContainsKey("text" ) == true)
					{
						_ErrorMsg = result["text"].ToString();
					}
					step = DownloadStep.ResponseErrDialog;
					break;
				}
				//client err (次數限制或者是漫畫書購買次數限制)
				else if ( isResponseError(response) )
				{
					//error code有任何狀況都幫user retry一次
					if (response == (int)DP_RESULT.ERR_UNKNOWN)
					{
						// ERR_UNKNOWN waits 10 s before the dialog; the third one in a call waits
						// 2 s and throws instead.
						if (--_processingRetry < 0)
						{
							yield return new WaitForSeconds(RELOGIN_WAITTIME);
							AppInit.serverErrorMsg = FatalErrorMsg + _ErrorDesc;
							throw new Exception("ReturnToTitle");
						}
						yield return new WaitForSeconds(PROCESSING_WAITTIME);
					}
					step = DownloadStep.ResponseErrDialog;
					break;
				}
				else if (processException && response < -100)
				{
					// Codes below -100 are fatal when processException is set.
					AppInit.serverErrorMsg = FatalErrorMsg + _ErrorDesc;
					throw new Exception("ReturnToTitle");
				}
				if (processException && isServerError((DP_RESULT)response))
				{
					throw new Exception("ReturnToTitle");
				}
				// Reached for success, positive codes and unhandled negatives; ends the coroutine
				// without visiting Done.
				yield break;
				
			case DownloadStep.ResponseErrDialog:
				// Same retry policy as TimeoutDialog.
				step = DownloadStep.WaitDialog;
				_dlgChoice = DialogChoice.WAIT;
				if (retryNum == 0)
				{
					_dlgChoice = DialogChoice.NO;
				}
				else if (isErrorPopup && retryNum == 1)
				{
					SequenceManager.SetErrorWindow(delegate(bool ret)
					{
						if (false == ret && (null != _CustomErrorMsg))
						{
							SequenceManager.SetErrorWindow(delegate(bool r2)
							{
								_dlgChoice = r2 ? DialogChoice.NO : DialogChoice.YES;
							}, _CustomErrorMsg, Localization.instance.Get("ID_UI_YES"), Localization.instance.Get("ID_UI_NO"));
						}
						else
						{
							_dlgChoice = ret ? DialogChoice.YES : DialogChoice.NO;
						}
					}, _ErrorMsg + _ErrorDesc, Localization.instance.Get("ID_UI_RETRY"), Localization.instance.Get("ID_UI_GIVEUP"));
				}
				else
				{
					retryNum--;
					if (isErrorPopup == false)
					{
						_dlgChoice = DialogChoice.YES;
					}
					else
					{
						if(++_curAutoRetry > DataManager.environment.limit_request_fail)
						{
							_curAutoRetry = 0;
							SequenceManager.SetErrorWindow(delegate(bool ret)
							{
								_dlgChoice = DialogChoice.YES;
							}, _ErrorMsg + _ErrorDesc, Localization.instance.Get("ID_UI_RETRY"), null);
						}
						else
							_dlgChoice = DialogChoice.YES;
					}
				}
				break;

			case DownloadStep.WaitDialog:
				//等待UI選擇
				if (_dlgChoice == DialogChoice.WAIT)
				{
				}
				else if (_dlgChoice == DialogChoice.YES)
				{
					//auto add time in reload
					wwwTimeout += 1.0f;
					// The stall limit was raised just above, so the third retry waits 33 s. The
					// request is rebuilt with a fresh timestamp.
					retryWWW(url);
					step = DownloadStep.GetWWW;
				}
				else
				{
					step = DownloadStep.Done;
				}
				break;
			}
			//避免NativePlugin.IsConnectNetwork連續跑不待frame更新
			yield return null;
		}
	}

	/// <summary>
	/// Records a failure code. It sets the localized description containing the code and replaces
	/// jsonData with {"res": code}. A zero code only updates _ErrorCode and leaves the rest.
	/// </summary>
	private void setAPIResponseError(DP_RESULT ret, string msg)
	{
		_ErrorCode = (int)ret;
		if (_ErrorCode == 0) return;
		
		_APIResult = ret;
		_ErrorDesc = "\n" + StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), _ErrorCode.ToString());
		jsonData = MiniJSON.Json.Deserialize(" { \"res\" : " + (int)_APIResult + "} ");
	}

	/// <summary>
	/// These properties pass through to _www and return null, 0, false or empty when there is no
	/// request.
	/// </summary>
	public string error
	{
		get
		{
			if (_www == null) return null;
			return _www.error;
		}
	}

	public Dictionary<string, string> responseHeaders
	{
		get
		{
			if (_www == null) return null;
			return _www.responseHeaders;
		}
	}

	public string data
	{
		get
		{
			if (_www == null) return null;
			return _www.text;
		}
	}

	public byte[] bytes
	{
		get
		{
			if (_www == null) return null;
			return _www.bytes;
		}
	}

	public int size
	{
		get
		{
			if (_www == null) return 0;
			return _www.size;
		}
	}

	/// <summary>
	/// Prefers the decompressed body, then the raw WWW text; returns an empty string, not null,
	/// when there is no request.
	/// </summary>
	public string text
	{
		get
		{
			if (_decodedText != null) return _decodedText;
			if (_www == null) return string.Empty;
			return _www.text;
		}
	}

	public Texture2D texture
	{
		get
		{
			if (_www == null) return null;
			return _www.texture;
		}
	}
	
	public AudioClip audioClip
	{
		get
		{
			if (_www == null) return null;
			return _www.audioClip;
		}
	}
	
	public bool isDone
	{
		get
		{
			if (_www == null) return false;
			return _www.isDone;
		}
	}
	
	public float uploadProgress
	{
		get
		{
			if (_www == null) return 0.0f;
			return _www.uploadProgress;
		}
	}
	
	public string url
	{
		get
		{
			if (_www == null) return null;
			return _www.url;
		}
	}
}
