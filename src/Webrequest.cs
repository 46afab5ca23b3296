using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// One request to the game's server. Main adds one component per request; it calls back once and
/// then removes itself.
/// </summary>
public class Webrequest : MonoBehaviour
{
    public enum RequestStatus
    {
        RequestSucceeded,
        RequestFailed
    }

    public delegate void RequestResponseDelegate(Webrequest.RequestStatus s, string response, object json);

    /// <summary>
    /// The game's server. An action goes out as a GET of ServerUrl + action + "?json=" + the
    /// escaped JSON.
    /// </summary>
    public const string ServerUrl = "http://api.submarine-runner.example/";

    public void SendJsonRequest(string action, string parameters, RequestResponseDelegate d)
    {
        StartCoroutine(JsonRequest(action, parameters, d));
    }

    public void RequestImage(string url, Action<Texture2D> response)
    {
        StartCoroutine(ImageRequest(url, response));
    }

    /// <summary>
    /// MD5 of the UTF-8 text, in hex.
    /// </summary>
    public static string md5(string text)
    {
        using (MD5 hasher = MD5.Create())
        {
            return BitConverter.ToString(hasher.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
        }
    }

    protected IEnumerator JsonRequest(string action, string parameters, RequestResponseDelegate d)
    {
        WWW www = new WWW(ServerUrl + action + "?json=" + WWW.EscapeURL(parameters));

        yield return www;

        // An answer counts only when it is a JSON object, which is what every caller reads.
        object json = www.error == null ? MiniJsonExtensions.dictionaryFromJson(www.text) : null;
        RequestStatus status = json != null ? RequestStatus.RequestSucceeded : RequestStatus.RequestFailed;
        ConsoleLog.Log("Webrequest " + action + ": " + status);
        Destroy(this);
        if (d != null)
            d(status, www.error == null ? www.text : www.error, json);
    }

    protected IEnumerator ImageRequest(string url, Action<Texture2D> response)
    {
        WWW www = new WWW(url);

        yield return www;

        Destroy(this);
        if (response != null)
            response(www.error == null ? www.texture : null);
    }
}
