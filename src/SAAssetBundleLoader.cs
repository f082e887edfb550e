/*
 * Downloads asset bundles through a queue drained by a coroutine, and merges repeated requests for
 * one key so a single download serves every caller. Load or LoadWithKey registers a LoadCommand in
 * both a queue and _loadCommandsDic. LoadBundleThread dequeues it, fetches through the cache or a
 * plain WWW, watches for stalled progress, optionally decrypts, and then CallSenders hands each
 * registered caller a Result. CancelAllQueue shares the dictionary and _currentCommands with the
 * coroutine: it flags commands and disposes active requests. A failed Result carries its command,
 * so Retry can queue it again one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract partial class SAAssetBundleLoader : MonoBehaviour
{
	/// <summary>
	/// Called once per registered sender, on success or on failure.
	/// </summary>
	public delegate void Callback(Result result);

	/// <summary>
	/// One download shared by every caller whose request produced the same key; senders lists those
	/// callers in arrival order.
	/// </summary>
	public class LoadCommand
	{
		public class SenderInfo
		{
			public Callback callback;
			public object obj;
			public string assetName;
			
			public SenderInfo(Callback callback_, object obj_, string assetName_)
			{
				callback	= callback_;
				obj			= obj_;
				assetName	= assetName_;
			}
		}
		
		public string			url;
		public int				version;
		public bool				useCache;
		/// <summary>
		/// When set, CallSenders returns at once and no sender is called.
		/// </summary>
		public bool 			isCanceled;
		public string			key;
		public bool				encrypted;
		/// <summary>
		/// The active request; if it becomes null during a download, the loop treats that as an
		/// interruption.
		/// </summary>
		public WWW				www;
		
		public List<SenderInfo> senders	= new List<SenderInfo>();
		
		public LoadCommand(Callback callback_, string url_, int version_, bool useCache_, string assetName_, object obj_, string key_, bool encrypted_)
		{
			url = url_;
			version = version_;
			useCache = useCache_;
			key = key_;
			encrypted = encrypted_;
			senders.Add(new SenderInfo(callback_, obj_, assetName_));
		}
		
		/// <summary>
		/// Matches on url and version only, not on key.
		/// </summary>
		public bool Exists(string url_, int version_)
		{
			if( url.Equals(url_) && version == version_ ) {
				return true;
			}
			return false;
		}
		
		public void AddSender(Callback callback_, object obj_, string assetName_)
		{
			senders.Add( new SenderInfo(callback_, obj_, assetName_) );
		}
		
		public void ClearSenders()
		{
			senders.Clear();
		}
		
		/// <summary>
		/// LoadAll runs once per call. Each sender then gets mainAsset when its assetName is empty,
		/// or the asset of that name otherwise.
		/// </summary>
		public void CallSenders(AssetBundle assetBundle, LoadCommand cmd, BeatErrorCode errorCode, BeatErrorHandleType errorType, string message)
		{
			if( isCanceled ) {
				return;
			}
			
			Object asset = null;
			Object[] allAssets = null;
			
			if( assetBundle != null ) {
				allAssets = assetBundle.LoadAll();
			}
			
			foreach(SenderInfo sender in senders) {
				
				//要求したところが無になっているならなにもしない
				if(sender.obj != null && sender.obj.GetType() == typeof(GameObject) && ((GameObject)sender.obj).gameObject == null) {
					continue;
				}
				
				BeatErrorCode senderErrorCode = errorCode;
				BeatErrorHandleType senderErrorType = errorType;
				string senderMessage = message;
				
				if(assetBundle != null) {
					
					if(string.IsNullOrEmpty(sender.assetName)) {
						asset = assetBundle.mainAsset;
					}
					else {
						asset = assetBundle.Load( sender.assetName );
					}

					//返ってきたバンドルから取得できなかった場合は失敗としておく
					if(asset == null && errorCode == BeatErrorCode.NoError ) {
						// Only this sender fails; later senders whose assets load still succeed.
						senderMessage = Localization.instance.Get("invalid_server_data");
						senderErrorCode = BeatErrorCode.AssetBundleEmpty;
						senderErrorType = BeatErrorHandleType.Exceptional;
					}
				}
				
				// Passing cmd as retryInfo lets Retry queue the same url, version, key and
				// encryption setting again.
				Result result = new Result(sender, asset, allAssets, sender.obj, cmd, senderErrorCode, senderErrorType, senderMessage);
				sender.callback.Invoke(result);
			}
		}
	}
	
	public class Result
	{
		public LoadCommand.SenderInfo	sender;
		public Object					data;
		public Object[]					allData;
		public object					obj;
		public LoadCommand				retryInfo;
		public BeatErrorCode			errorCode;
		public BeatErrorHandleType		errorType;
		public string					message;
		
		public Result(LoadCommand.SenderInfo sender_, Object mainAsset_, Object[] allAssets_, object obj_, LoadCommand retryData_ = null, 
		              BeatErrorCode errorCode_ = BeatErrorCode.NoError, BeatErrorHandleType errorType_ = BeatErrorHandleType.NotError, string message_ = "")
		{
			this.sender		= sender_;
			this.data		= mainAsset_;
			this.allData	= allAssets_;
			this.obj		= obj_;
			this.retryInfo	= retryData_;
			this.errorCode	= errorCode_;
			this.errorType	= errorType_;
			this.message	= message_;
		}
	}
	
	/// <summary>
	/// With one queue, LoadWithKey's index (i + 1) % 1 is always 0, and only one LoadBundleThread
	/// coroutine runs.
	/// </summary>
	const int Concurrency = 1;
	int _currentQueueIndex = 0;
	/// <summary>
	/// One queue per LoadBundleThread coroutine; the queues are created in Awake and read from
	/// Start on.
	/// </summary>
	Queue<LoadCommand>[] _loadCommands = new Queue<LoadCommand>[Concurrency];
	List<LoadCommand> _currentCommands = new List<LoadCommand>();
	
	/// <summary>
	/// Holds both queued and in-flight commands; an entry is removed only after its command has
	/// finished or been interrupted.
	/// </summary>
	Dictionary<string, LoadCommand>	_loadCommandsDic	= new Dictionary<string, LoadCommand>();

	/// <summary>
	/// Awake must run before Start, because the coroutines dereference these queues; overrides must
	/// call the base method.
	/// </summary>
	protected virtual void Awake()
	{
		for(int i = 0; i < _loadCommands.Length; i++) {
			_loadCommands[i] = new Queue<LoadCommand>();
		}
	}

	protected virtual void Start()
	{
		for(int i = 0; i < _loadCommands.Length; i++) {
			// Started by name, because StopCoroutine with a string stops only coroutines that were
			// started with that string.
			StartCoroutine("LoadBundleThread", i);
		}
	}
	
	protected virtual void OnDestroy()
	{
		StopCoroutine("LoadBundleThread");
		StopCoroutine("StartRetry");
		CancelAllQueue();
	}
	
	// ====================================================================
	// Public Methods
	// ====================================================================
	public void ClearCache()
	{
		Caching.CleanCache();
	}
	
	/// <summary>
	/// Queued commands lose their senders and are dropped. In-flight commands are flagged, and
	/// their WWW is disposed and set to null, which the download loop reads as an interruption.
	/// Clearing the dictionary makes a later request for the same key start a fresh download.
	/// </summary>
	public void CancelAllQueue()
	{
		foreach(Queue<LoadCommand> queue in _loadCommands) {
			if(queue == null) {
				continue;
			}
			
			foreach(LoadCommand c in queue) {
				c.ClearSenders();
				c.isCanceled = true;
			}
			queue.Clear();
		}
		
		foreach(LoadCommand command in _currentCommands) {
			command.isCanceled = true;
			if(command.www != null) {
				command.www.Dispose();
				command.www = null;
			}
		}

		_loadCommandsDic.Clear();
		_currentCommands.Clear();
	}
	
	public void Retry(Result result)
	{
		StartCoroutine( "StartRetry", result );
	}
	
	IEnumerator StartRetry(Result result)
	{
		// Retry is usually called from inside a callback, before LoadBundleThread has removed the
		// old key. Without this one-frame wait, LoadWithKey would attach the sender to the
		// finishing command, and the sender would never be called again.
		yield return 0;
		
		LoadCommand retryInfo	= result.retryInfo;
		// Only this sender is queued again; other senders of the failed command are not.
		LoadWithKey( result.sender.callback, retryInfo.url, retryInfo.version, retryInfo.useCache, retryInfo.key, result.sender.assetName, result.sender.obj, retryInfo.encrypted);
	}
	
	/// <summary>
	/// The key is derived from fileName and version; see GenerateKey.
	/// </summary>
	protected void Load(Callback callback, string url, int version, bool useCache, string fileName, string assetName, object obj, bool encrypted=false)
	{
		string key = GenerateKey(fileName, version);
		LoadWithKey(callback, url, version, useCache, key, assetName, obj, encrypted);
	}

	protected void LoadWithKey(Callback callback, string url, int version, bool useCache, string key, string assetName, object obj, bool encrypted=false)
	{
		//0はデフォルトであり不正な値
		if(version == 0) {
			// A zero version is only logged; the request still goes ahead.
			Debug.LogError("Asset Version is not set");
			Debug.LogError(url);
		}
		
		//すでに登録されているものはキューに入れない(callbackは関連付けないといけない)
		if (_loadCommandsDic.ContainsKey(key)) {
			// Also catches commands that are already downloading, since their key stays in the
			// dictionary until they finish.
			LoadCommand loadCommand = _loadCommandsDic[key];
			loadCommand.AddSender(callback, obj, assetName);
			return;
		}
		
		//キュー追加
		_currentQueueIndex = (_currentQueueIndex + 1) % Concurrency;
		Queue<LoadCommand> queue;
		queue = _loadCommands[_currentQueueIndex];
		//コマンド作成
		LoadCommand command	= new LoadCommand(callback, url, version, useCache, assetName, obj, key, encrypted);
		queue.Enqueue(command);
		// Add cannot meet a duplicate key here, because the ContainsKey check above returned
		// early.
		_loadCommandsDic.Add(key, command);
	}
	
	/// <summary>
	/// Hashes path plus queries with SHA-1 and writes the 20 bytes as 40 lowercase hex characters
	/// plus ".unity3d". Encoding.Default is platform-dependent, so names built from non-ASCII input
	/// can differ between platforms.
	/// </summary>
	protected string GenerateFileName(string path, string queries)
	{
		SHA1CryptoServiceProvider sha1p = new SHA1CryptoServiceProvider();
		byte[] data = Encoding.Default.GetBytes(path + queries);
		byte[] hash = sha1p.ComputeHash(data);
		string sha1 = System.BitConverter.ToString(hash).ToLower().Replace("-", String.Empty);
		sha1p.Clear();
		
		return sha1 + ".unity3d";
	}
	
	/// <summary>
	/// For example, "abc.unity3d" with version 3 gives "abc.unity3d_3".
	/// </summary>
	protected string GenerateKey(string fileName, int version)
	{
		return fileName + "_" + version;
	}

	/// <summary>
	/// Handles one command at a time from its queue, and checks the queue again each frame while it
	/// is empty.
	/// </summary>
	IEnumerator LoadBundleThread(int queueIndex)
	{
		Queue<LoadCommand> queue = _loadCommands[queueIndex];
		while (true) {
			//キューが無いなら時間を潰す
			if (queue.Count == 0) {
				yield return null;
				continue;
			}
			
			//キューから参照を得る
			LoadCommand	cmd		= queue.Dequeue();
			// Listed here so that CancelAllQueue can reach the command while it downloads.
			_currentCommands.Add(cmd);
			string		url		= cmd.url;
			int			version	= cmd.version;
			bool		useCache= cmd.useCache;
			bool		encrypted = cmd.encrypted;
			
			//ダウンロード開始
			if (useCache && Caching.enabled)
			{
				while (!Caching.ready) {
					yield return null;
				}
				
				// Unity serves the cached copy when this url and version are already stored, and
				// downloads otherwise.
				cmd.www = WWW.LoadFromCacheOrDownload(url, version);
			}
			else {
				cmd.www = new WWW(url);
			}

			//進捗確認
			float startTime = Time.time;
			float elapsedTime;
			float progressBefore = 0.0f;

			while (!cmd.www.isDone && cmd.www.error == null) {

				yield return 0;

				// CancelAllQueue disposed the request during the yield.
				if (cmd.www == null) {
					//中断された
					break;
				}
				
				// The timer restarts whenever progress changes, so Timeout measures a stall, not
				// the whole download. If Timeout were 10, a download that advances every few
				// seconds never times out, but one stuck at 0.4 for 10 seconds does.
				if(progressBefore != cmd.www.progress) {
					startTime = Time.time;
					progressBefore = cmd.www.progress;
				}

				elapsedTime = Time.time - startTime;
				
				if (elapsedTime >= Timeout) {
					Debug.LogError( "Server Timeout" );
					Debug.LogError( url + " [bundle version = " + version + "]");

					cmd.www.Dispose();
					cmd.www = null;
					
					string msg = Localization.instance.Get( "server_timeout" );
					// Timeouts are reported as Recoverable, unlike the Fatal errors further down.
					cmd.CallSenders(null, cmd, BeatErrorCode.ServerTimeout, BeatErrorHandleType.Recoverable, msg);
					break;
				}
			}
			
			WWW www = cmd.www;

			// Reached after a cancel or a timeout. Senders of a timed-out command were already
			// called above; senders of a cancelled command are not called.
			if (cmd.www == null) {
				//中断された
				_loadCommandsDic.Remove(cmd.key);
				_currentCommands.Remove(cmd);
				continue;
			}

			if (www.error != null) {
				Debug.LogError(www.error);
				Debug.LogError( url + " [bundle version = " + version + "]");

				cmd.www.Dispose();

				//ダウンロード失敗
				string msg = Localization.instance.Get( "failed_to_get_data" );
				cmd.CallSenders(null, cmd, BeatErrorCode.AssetBundleLoadError, BeatErrorHandleType.Fatal, msg);
			}
			else if (www.assetBundle == null) {
				Debug.LogError( "Invalid Asset Bundle" );
				Debug.LogError( url + " [bundle version = " + version + "]");

				cmd.www.Dispose();
				
				string msg = Localization.instance.Get( "failed_to_get_data" );
				cmd.CallSenders(null, cmd, BeatErrorCode.AssetBundleInvalidResponse, BeatErrorHandleType.Fatal, msg);
			} else {

				AssetBundle assetBundle = null;

				if (encrypted) {
					// 暗号化AssetBundleを読み込む場合
					// ダウンロードしたバンドルから暗号化データを取り出して復号化する
					TextAsset textAsset = www.assetBundle.Load("EncryptedData", typeof(TextAsset)) as TextAsset;
					// The downloaded bundle only wraps the data: its TextAsset named EncryptedData
					// holds the encrypted bytes. The bytes are copied out before Unload(true)
					// destroys that TextAsset along with the wrapper.
					byte[] encryptedData = textAsset != null ? textAsset.bytes : null;
					www.assetBundle.Unload(true);

					if (encryptedData != null) {
						// If DecryptAssetBundle returns null, assetBundle stays null and the
						// failure is reported below as AssetBundleEmpty.
						byte[] decryptedData = DecryptAssetBundle(encryptedData);
						if (decryptedData != null) {
							// Builds the bundle from the decrypted bytes asynchronously; the
							// coroutine waits until the request is done.
							AssetBundleCreateRequest acr = AssetBundle.CreateFromMemory(decryptedData);
							yield return acr;
							while (! acr.isDone) {
								yield return 0;
							}
							assetBundle = acr.assetBundle;
						}
					}
				} else {
					// 普通のAssetBundleを読み込む場合
					assetBundle = www.assetBundle;
				}

				if (assetBundle == null) {
					Debug.LogError( "AssetBundle is null." );
					Debug.LogError( url + " [bundle version = " + version + "]");

					www.Dispose();
					
					string msg = Localization.instance.Get( "failed_to_get_data" );
					cmd.CallSenders(null, cmd, BeatErrorCode.AssetBundleEmpty, BeatErrorHandleType.Fatal, msg);
				} else {
					//ダウンロード成功
					www.Dispose();
					// Callbacks run before Unload(false), so they can still load from the bundle.
					// Afterwards the bundle is freed, but the assets already loaded stay alive.
					cmd.CallSenders(assetBundle, cmd, BeatErrorCode.NoError, BeatErrorHandleType.NotError, string.Empty);
					assetBundle.Unload(false);
				}
			}

			cmd.www = null;
			www = null;
			
			// Removed only after all callbacks have run. A request for the same key made during a
			// callback therefore attaches to this command, which has already finished.
			_loadCommandsDic.Remove(cmd.key);
			_currentCommands.Remove(cmd);
		}
	}
}
