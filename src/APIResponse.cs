/*
 * Carries the outcome of each server call. LitJson fills BeatAPIResponse subclasses from the JSON
 * body, then ReadResponseResult turns the HTTP status and any error fields into Success, a
 * localized Message, an error code and a handling type. BeatAPI also writes failures straight onto
 * a response through SetResponseResult. BeatAPIRetryInfo keeps everything needed to repeat a
 * timed-out call. Each concrete type's Create parses the body before it evaluates the status.
 */
using UnityEngine;
using LitJson;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Holds one request's inputs, which BeatAPI.Retry passes straight back to the Send coroutine.
/// </summary>
public class BeatAPIRetryInfo
{
    public string url;
    public BeatAPI.Callback callback;
    public int[] ids;
    public bool showLoading;
    public BeatAPIResponse responseTemplete;
    public BeatAPIResponse cachedResponseTemplate;

    public BeatAPIRetryInfo(string url_, BeatAPI.Callback callback_, int[] ids_, bool showLoading_, BeatAPIResponse responseTemplete_, BeatAPIResponse cachedResponseTemplate_)
    {
        url = url_;
        callback = callback_;
        ids = ids_;
        showLoading = showLoading_;
        responseTemplete = responseTemplete_;
        cachedResponseTemplate = cachedResponseTemplate_;
    }
}

public abstract class BeatAPIResponse : BeatModel
{
    /// <summary>
    /// Filled from the JSON fields with the same names; a non-empty first message marks a failure
    /// even under HTTP 200.
    /// </summary>
    public int error_code;
    public string[] error_messages;

    private int _statusCode = 0;
    private bool _success;
    private string _message;

    protected BeatAPIResponse()
    {
        // A new response counts as successful until a result is set.
        _success = true;
    }

    public bool Success
    {
        get { return _success; }
    }

    public string Message
    {
        get { return _message; }
    }

    /// <summary>
    /// Only successful responses count as cachable; LoginResult uses this to decide whether to
    /// store the session id.
    /// </summary>
    public bool Cachable
    {
        get
        {
            return Success;
        }
    }
    public BeatErrorCode ErrorCode { get; private set; }
    public BeatErrorHandleType ErrorType { get; private set; }
    public BeatAPIRetryInfo RetryInfo { get; private set; }

    /// <summary>
    /// Any type that BeatAPI requests must override both factories: the base versions throw
    /// NotSupportedException, which Send does not catch.
    /// </summary>
    public virtual BeatAPIResponse CreateNew(WWW www)
    {
        throw new NotSupportedException("CreateNew must be overridden.");
    }

    public virtual BeatAPIResponse CreateFromCache(string id)
    {
        throw new NotSupportedException("CreateFromCache must be overridden.");
    }

    public void SetResponseResult(bool success, string message, BeatErrorCode errorCode, BeatErrorHandleType errorType, BeatAPIRetryInfo retryInfo = null)
    {
        _message = message;
        _success = success;
        ErrorCode = errorCode;
        ErrorType = errorType;
        this.RetryInfo = retryInfo;
    }

    public void ReadResponseResult(WWW www)
    {
        LogHeaders(www);

        _success = false;
        if (www.error != null)
        {
            SetResponseResult(false, Localization.instance.Get("failed_to_access_server"), BeatErrorCode.ApiLoadError, BeatErrorHandleType.Fatal);
            Debug.LogError(www.error);
            return;
        }

        Debug.Log(www.text);


        _statusCode = ReadStatusCode(www);
        // For status 200 the body decides. No message (null, an empty array or an empty first
        // entry) means success. Otherwise the body's error_code and first message go through the
        // status mapping: error_code 503 with a message becomes UnderMaintenance showing that
        // message.
        if (_statusCode == 200)
        {
            if (this.error_messages == null || this.error_messages.Length == 0 || string.IsNullOrEmpty(this.error_messages[0]))
            {
                SetResponseResult(true, string.Empty, BeatErrorCode.NoError, BeatErrorHandleType.NotError);
            }
            else
            {
                ReadStatusCode(this.error_code, this.error_messages[0]);
            }
        }
        else
        {
            // Any status other than 200 is mapped with an empty message, so the localized default
            // for that status is shown.
            ReadStatusCode(_statusCode, string.Empty);
        }
    }

    public void Log()
    {
        Debug.Log("status=" + _statusCode);
        Debug.Log("error code=" + ErrorCode);
        Debug.Log("message=" + Message);
    }

    private int ReadStatusCode(WWW www)
    {
		// Takes the first run of three digits: "HTTP/1.1 503 Service Unavailable" gives 503,
		// because the version part has no three-digit run.
		string statusLine = www.responseHeaders["STATUS"];
        Match m = Regex.Match (statusLine, @"\d\d\d");
        return int.Parse(m.Value);
    }

    private void ReadStatusCode(int statusCode, string message)
    {
        BeatErrorHandleType errorType = BeatErrorHandleType.NotError;
        BeatErrorCode errorCode = BeatErrorCode.NoError;
        bool success = false;

        // Codes not listed fall to default as Fatal Undefined. Server text replaces the localized
        // default in every case except 500, which always shows its localized message. 400 and 401
        // both give Exceptional InvalidRequest, and 404 gives Fatal InparsableResponse.
        switch (statusCode)
        {
            case 200:
                success = true;
                break;
            case 400:
                if (string.IsNullOrEmpty(message))
                {
                    message = Localization.instance.Get("invalid_request");
                }
                errorType = BeatErrorHandleType.Exceptional;
                errorCode = BeatErrorCode.InvalidRequest;
                break;
            case 401:
                if (string.IsNullOrEmpty(message))
                {
                    message = Localization.instance.Get("user_not_found");
                }
                errorType = BeatErrorHandleType.Exceptional;
                errorCode = BeatErrorCode.InvalidRequest;
                break;
            case 404:
                if (string.IsNullOrEmpty(message))
                {
                    message = Localization.instance.Get("no_api");
                }
                errorType = BeatErrorHandleType.Fatal;
                errorCode = BeatErrorCode.InparsableResponse;
                break;
            case 500:
                message = Localization.instance.Get("internal_server_error");
                errorType = BeatErrorHandleType.Fatal;
                errorCode = BeatErrorCode.InternalServerError;
                break;
            case 503:
                if (string.IsNullOrEmpty(message))
                {
                    message = Localization.instance.Get("under_maintenance");
                }
                errorType = BeatErrorHandleType.Fatal;
                errorCode = BeatErrorCode.UnderMaintenance;
                break;
            default:
                if (string.IsNullOrEmpty(message))
                {
                    message = Localization.instance.Get("undefined_status");
                }
                errorType = BeatErrorHandleType.Fatal;
                errorCode = BeatErrorCode.Undefined;
                break;
        }
        
        SetResponseResult(success, message, errorCode, errorType);
    }

    private void LogHeaders(WWW www)
    {
        string str = string.Empty;
        // Headers are logged only once the request has finished.
        if (www.isDone)
        {
            foreach (var pair in www.responseHeaders)
            {
                str += pair.Key + " -> " + pair.Value + "\n";
            }

            Debug.Log(str);
        }
    }
}

public class LoginResult : BeatAPIResponse
{
    public string sid;

    public LoginResult()
    {
    }

    public override BeatAPIResponse CreateNew(WWW www)
    {
        return Create(www);
    }

    public static LoginResult Create(WWW www)
    {
        // JsonMapper throws on malformed text, which Send catches and reports as an unparsable
        // response; the status is evaluated only after parsing succeeds.
        var result = JsonMapper.ToObject<LoginResult>(www.text);
        result.ReadResponseResult(www);

        // The stored session id changes only on success, so a failed login keeps the previous one.
        if (result.Cachable)
        {
            BeatPrefs.SetSessionId(result.sid);
            Debug.Log("Sesssion ID updated");
        }

        return result;
    }
}

public class LoginBonus : BeatAPIResponse
{
    public int shop_item_id;
    public string shop_item_name;
    public int login_day_count;
    public string login_message;
        
    public LoginBonus()
    {
    }

    public override BeatAPIResponse CreateNew(WWW www)
    {
        return Create(www);
    }

    public static LoginBonus Create(WWW www)
    {
        // Uses the same parse-then-evaluate order as LoginResult, but leaves the session
        // untouched.
        var result = JsonMapper.ToObject<LoginBonus>(www.text);
        result.ReadResponseResult(www);
        return result;
    }
}
