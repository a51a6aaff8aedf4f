using UnityEngine;
using System;
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// 웹서버 POST ("Type=N&Data=json" 을 UTF-8 그대로) 후 결과를 WebResultEvent(result, error) 로 알린다
public class WebEventManager : MonoBehaviour
{
	// 성공이면 error 는 "", 실패면 result 는 ""
	public static event Action<string, string> WebResultEvent;

	// 요청중 표시 (LoginManager 의 uiLoading)
	public static GameObject m_WebRequest = null;

	static WebEventManager s_Instance = null;

	public static WebEventManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(WebEventManager)) as WebEventManager;
				if (s_Instance == null)
				{
					var mgr = new GameObject("WebEventManager");
					s_Instance = mgr.AddComponent(typeof(WebEventManager)) as WebEventManager;
					DontDestroyOnLoad(mgr);
				}
			}
			return s_Instance;
		}
	}

	public void GetHttpPagePost(string url, string data, bool showWait = true, float timeout = 30f)
	{
		StartCoroutine(HttpPagePost(url, data, showWait, timeout));
	}

	IEnumerator HttpPagePost(string url, string data, bool showWait, float timeout)
	{
		if (showWait && m_WebRequest != null)
			m_WebRequest.SetActive(true);

		WWW www = new WWW(url, Encoding.UTF8.GetBytes(data));
		float timer = 0f;

		// timeout 은 프레임 시간으로 센다
		while (!www.isDone)
		{
			if (timer > timeout)
				break;

			timer += Time.deltaTime;
			yield return null;
		}

		string result = string.Empty;
		string error = string.Empty;
		if (!www.isDone)
			error = url + " : timeout";		// 주소(포트)가 들어 있어야 호출쪽이 구분한다
		else if (!string.IsNullOrEmpty(www.error))
			error = www.error;
		else if (www.text != null)
			result = www.text;
		www.Dispose();

		// 결과 처리에서 다음 요청이 표시를 켤 수 있으니 먼저 끈다
		if (showWait && m_WebRequest != null)
			m_WebRequest.SetActive(false);

		Action<string, string> handler = WebResultEvent;
		if (handler != null)
			handler(result, error);
	}

	// JSON 객체가 아니면 null
	public static JObject IsJson(string text)
	{
		if (string.IsNullOrEmpty(text))
			return null;

		try
		{
			return JToken.Parse(text) as JObject;
		}
		catch (JsonReaderException)
		{
			return null;
		}
	}
}
