using UnityEngine;
using DeepThought;

/// <summary>
/// Bridge to the hosting web page: calls go out through Application.ExternalCall, and the page answers by
/// SendMessage to the object named ExternalMessageHandler, which the first call creates.
/// </summary>
public class ExternalMessageHandler : MonoBehaviour
{
	private static ExternalMessageHandler _instance;

	public UserNotificationCallback userNotificationCallback_accept;
	public UserNotificationCallback userNotificationCallback_refuse;

	public static ExternalMessageHandler Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject handler = new GameObject("ExternalMessageHandler");
				GameObject.DontDestroyOnLoad(handler);
				_instance = handler.AddComponent<ExternalMessageHandler>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public static void ExternalCall(string fn, params object[] args)
	{
		// The page's answer needs its receiver to exist.
		ExternalMessageHandler receiver = Instance;
		Application.ExternalCall(fn, args);
	}

	/// <summary>
	/// The page reports an account result by one of UserAccountFacade's message names, e.g. SIGNIN_SUCCESS.
	/// </summary>
	public void AccountResult(string messageName)
	{
		Facades<UserAccountFacade>.Instance.message(Extensions.CreateMessage(messageName));
	}

	/// <summary>
	/// The page reports who is signed in ("" for nobody).
	/// </summary>
	public void SessionUser(string username)
	{
		Facades<LEGOIDFacade>.Instance.SetEmulatedUser(username);
	}

	public void UserNotificationAccept()
	{
		Answer(userNotificationCallback_accept);
	}

	public void UserNotificationRefuse()
	{
		Answer(userNotificationCallback_refuse);
	}

	private void Answer(UserNotificationCallback callback)
	{
		userNotificationCallback_accept = null;
		userNotificationCallback_refuse = null;
		UserAccountFacade.EndExternalUIAction();
		if (callback != null)
		{
			callback();
		}
	}
}
