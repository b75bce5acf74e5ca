using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using DeepThought;

/// <summary>
/// Makes one state-service call over HTTP: a form POST to the config's url with the fields method, game
/// (iv_ID), key, one per Header entry, and data. The answer is XML whose root element holds one element per
/// value; a "status" element of OK means success. CallSuccess gets the values as children of a node named after
/// the method; an HTTP error, an unreadable answer or another status goes to CallFailed. Only the encryption
/// "none" is spoken.
/// </summary>
public class StateServiceHTTPRequest : MonoBehaviour, IUrlRequest
{
	public string method;
	public Dictionary<string, string> Header;
	public string dataString;
	public LUFConfig config;
	public Neuron methodConfig;

	public event StateServiceEvent CallSuccess;
	public event StateServiceEvent CallFailed;

	private string _url;
	private WWW _www;

	public string Url
	{
		get { return _url ?? config.url; }
		set { _url = value; }
	}

	public string ResponseText { get; set; }

	public string ErrorText { get; set; }

	public float Progress
	{
		get { return _www == null ? 0f : _www.progress; }
	}

	public void startRequest(string encryptionType)
	{
		if (encryptionType != "none")
		{
			Fail(null, "Encryption '" + encryptionType + "' is not supported");
			return;
		}

		WWWForm form = new WWWForm();
		form.AddField("method", method);
		form.AddField("game", config.iv_ID ?? string.Empty);
		form.AddField("key", config.key ?? string.Empty);
		if (Header != null)
		{
			foreach (KeyValuePair<string, string> entry in Header)
			{
				form.AddField(entry.Key, entry.Value ?? string.Empty);
			}
		}
		form.AddField("data", dataString ?? string.Empty);

		_www = new WWW(Url, form);
		StartCoroutine(WaitForAnswer());
	}

	private IEnumerator WaitForAnswer()
	{
		yield return _www;

		if (!string.IsNullOrEmpty(_www.error))
		{
			Fail(null, _www.error);
			yield break;
		}

		ResponseText = _www.text;
		XElement answer;
		try
		{
			answer = XElement.Parse(ResponseText);
		}
		catch (XmlException e)
		{
			Fail(null, e.Message);
			yield break;
		}

		StateServiceEventData eData = new StateServiceEventData(null, string.Empty, ResponseText);
		eData.setName(method);
		foreach (XElement value in answer.Elements())
		{
			eData.addChild(value.Name.LocalName, value.Value);
		}

		if (eData.getText("status") != "OK")
		{
			Fail(eData, eData.getText("error") ?? "Status '" + eData.getText("status") + "'");
			yield break;
		}
		if (CallSuccess != null)
		{
			CallSuccess(eData);
		}
	}

	private void Fail(StateServiceEventData eData, string error)
	{
		ErrorText = error;
		if (eData == null)
		{
			eData = new StateServiceEventData(null, error, ResponseText);
			eData.setName(method);
		}
		eData.ErrorText = error;
		eData.getChild("error", true).Text = error;
		if (CallFailed != null)
		{
			CallFailed(eData);
		}
	}
}
