/*
 * Drives one player's panel: name, side icon, status text and a per-turn countdown clock. SetClock
 * sets the seconds, StartClock runs the clockCount coroutine, and StopClock halts it. The
 * coroutine ticks once a second and fills AvatarMask from red to green by time over
 * Setting.TURN_TIME_OUT. When the count reaches 0, the clock stops itself and calls OnTimeOut if
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Profile : MonoBehaviour 
{
	/// <summary>
	/// A shared cache of the strings "0" to "60", built once by the first Awake, so no tick builds
	/// a new string.
	/// </summary>
	private static string[] times = null;
	
	public const string RED_KING = "RedKing";
	public const string BLACK_KING = "BlackKing";
	
	public enum PlayerStatus
	{
		Thinking,
		Waiting,
		Checked,
	}
	
	[HideInInspector]
	public string TheUID;
	public UISprite Avatar;
	public UISprite Piece;
	public UILabel Name;
	public UILabel Status;
	public UILabel Clock;
	public UISprite AvatarMask;
	
	public UIButton Chat;
	public UIButton AddFriend;
	
	private PlayerStatus status;
	
	public AudioSource WarningSound;
	public bool PlayerPanel;
	
	[HideInInspector]
	public System.Action OnTimeOut;
	
	/// <summary>
	/// time is the remaining count; second is the start value set by SetClock and reused by each
	/// StartClock.
	/// </summary>
	private int time = 60;
	private int second = 60;
	private bool running = false;
	/// <summary>
	/// Checked after each one-second wait, so a tick already waiting exits without counting once
	/// StopClock has run.
	/// </summary>
	private bool stop = false;
	[HideInInspector]
	public bool IsRed = false;
	private Coroutine currentRoutine;
	
	void Awake()
	{
		if (times == null)
		{
			times = new string[61];
			for (int i = 0; i < times.Length; ++i)
			{
				times[i] = i.ToString();
			}
		}
	}
	
	public void SetUID(string uid)
	{
		TheUID = uid;
	}
	
	public void SetName(string name)
	{
		this.Name.text = name;
	}
	
	public void SetStatus(PlayerStatus stat)
	{
		status = stat;
		switch (stat)
		{
		case PlayerStatus.Checked:
			Status.text = Localization.Get("checked");
			break;
		case PlayerStatus.Thinking:
			Status.text = Localization.Get("thinking");
			break;
		case PlayerStatus.Waiting:
			Status.text = Localization.Get("waiting");
			break;
		}
	}
	
	public void SetSide(bool red)
	{
		if (red)
		{
			this.Piece.spriteName = RED_KING;
		}
		else
		{
			this.Piece.spriteName = BLACK_KING;
		}

		IsRed = red;
	}
	
	public PlayerStatus GetStatus()
	{
		return status;
	}
	
	public void SetClock(int second)
	{
		// Clamped to 0..60 to stay inside the times table; 0 shows "inf", and StartClock then
		// never starts.
		if (second < 0)
		{
			second = 0;
		}
		else if (second > 60)
		{
			second = 60;
		}

		this.second = second;
		time = second;
		Clock.color = new Color(1f, 242f/255f, 172f/255f);
		if (second == 0)
		{
			Clock.text = "inf";
		}
		else
		{
			Clock.text = times[second];
		}
		
		// The fill is second over TURN_TIME_OUT, and the colour moves from red at 0 toward green
		// at 1.
		float value = (float)second / Setting.TURN_TIME_OUT;
		AvatarMask.fillAmount = value;
		AvatarMask.color = Color.Lerp(Color.red, Color.green, value);
		AvatarMask.alpha = 0.85f;
	}
	
	public void StartClock()
	{
		// Ignored while already running; each start counts down from the last SetClock value with
		// a full mask, not from where the previous turn stopped.
		if (!running && second > 0)
		{
			running = true;
			time = second;
			stop = false;
			Clock.color = new Color(1f, 242f/255f, 172f/255f);
			Clock.text = times[second];
			AvatarMask.gameObject.SetActive(true);
			float value = 1f;
			AvatarMask.fillAmount = value;
			AvatarMask.color = Color.Lerp(Color.red, Color.green, value);
			AvatarMask.alpha = 0.85f;
			
			// Any earlier coroutine is stopped first, so only one countdown runs.
			if (currentRoutine != null)
			{
				StopCoroutine(currentRoutine);
				currentRoutine = null;
			}
			currentRoutine = StartCoroutine(clockCount());
			Debug.Log("Start clock " + TheUID);
		}
	}
	
	public void StopClock()
	{
		if (running)
		{
			running = false;
			stop = true;
			AvatarMask.gameObject.SetActive(false);
			
			if(currentRoutine != null)
			{
				StopCoroutine(currentRoutine);
				currentRoutine = null;
			}
			Debug.Log("Stop clock " + TheUID);
		}
	}
	
	IEnumerator clockCount()
	{
		while (running)
		{
			yield return new WaitForSeconds(1f);
			if (stop)
				yield break;
			--time;
			Clock.text = times[time];
			// Under 10 seconds the digits turn red, and the warning sound plays each second only
			// on the PlayerPanel profile.
			if (time < 10)
			{
				Clock.color = Color.red;
				if (PlayerPanel)
				{
					WarningSound.Play();
				}
			}
			
			float value = (float)time / Setting.TURN_TIME_OUT;
			AvatarMask.fillAmount = value;
			AvatarMask.color = Color.Lerp(Color.red, Color.green, value);
			AvatarMask.alpha = 0.85f;
			
			// StopClock runs before OnTimeOut, so the handler finds running false and can call
			// StartClock again.
			if (time == 0)
			{
				StopClock();
				
				if (OnTimeOut != null)
				{
					OnTimeOut();
				}
			}
		}
	}
}
