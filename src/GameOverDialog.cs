/*
 * Fills the game-over dialog from a GameResult, setting the message text, the win animation and
 * one of three sounds. A viewer variant drops the rematch button. CloseDialog hides the dialog for
 * viewers and otherwise loads the Menu scene.
 */
using UnityEngine;
using CuckooEngine;

public class GameOverDialog : MonoBehaviour 
{
	public enum GameResult 
	{
		Win,
		Draw,
		BlackStalemate,
		WhiteStalemate,
		Draw50,
		DrawAgree,
		DrawNoMate,
		DrawRep,
		Lose,
		PvPRedWin,
		PvPBlackWin,
		Undefined
	}
	
	public UILabel Title;
	public UILabel Content;
	
	public WinEffect WinEffect;

	[HideInInspector]
	public bool PlayerPlayRed;
	
	public AudioSource WinSound;
	public AudioSource DrawSound;
	public AudioSource LoseSound;
	
	public GameObject OkBtn;
	public GameObject RematchBtn;
	
	[HideInInspector]
	public string ViewerWin;
	[HideInInspector]
	public string ViewerLose;
	
	public void SetResult(GameResult result)
	{
		// Viewers cannot rematch, so the OK button moves to x = 0 and keeps its y and z.
		if (Setting.IsViewer)
		{
			RematchBtn.SetActive(false);
			Vector3 pos = OkBtn.transform.localPosition;
			OkBtn.transform.localPosition = new Vector3(0, pos.y, pos.z);
		}
		
		switch (result)
		{
		case GameResult.Win:
			// The win effect takes its colour from PlayerPlayRed; viewers see viewerWin formatted
			// with ViewerWin then ViewerLose, so both must be set before this call.
			WinEffect.SetRedWin(PlayerPlayRed);
			WinEffect.Start();
			
			if (Setting.IsViewer)
				Content.text = string.Format(Localization.Get("viewerWin"), ViewerWin, ViewerLose);
			else
				Content.text = Localization.Get("youWin");
			WinSound.Play();
			break;
		// Every draw variant hides the win effect and plays DrawSound; only the localized message
		// differs.
		case GameResult.BlackStalemate:
			WinEffect.Hide();
			Content.text = Localization.Get("youDrawBlackStalemate");
			DrawSound.Play();
			break;
		case GameResult.WhiteStalemate:
			WinEffect.Hide();
			Content.text = Localization.Get("youDrawWhiteStalemate");
			DrawSound.Play();
			break;
		case GameResult.Draw50:
			WinEffect.Hide();
			Content.text = Localization.Get("youDraw50");
			DrawSound.Play();
			break;
		case GameResult.DrawAgree:
			WinEffect.Hide();
			Content.text = Localization.Get("youDrawAgree");
			DrawSound.Play();
			break;
		case GameResult.DrawNoMate:
			WinEffect.Hide();
			Content.text = Localization.Get("youDrawNoMate");
			DrawSound.Play();
			break;
		case GameResult.DrawRep:
			WinEffect.Hide();
			Content.text = Localization.Get("youDrawRep");
			DrawSound.Play();
			break;
		case GameResult.Draw:
			WinEffect.Hide();
			Content.text = Localization.Get("youDraw");
			DrawSound.Play();
			break;
		case GameResult.Lose:
			WinEffect.Hide();
			Content.text = Localization.Get("youLose");
			LoseSound.Play();
			break;
		// PvP results ignore PlayerPlayRed and set the effect's side directly.
		case GameResult.PvPRedWin:
			Content.text = Localization.Get("redWin");
			WinEffect.SetRedWin(true);
			WinEffect.Start();
			WinSound.Play();
			break ;
		case GameResult.PvPBlackWin:
			Content.text = Localization.Get("blackWin");
			WinEffect.SetRedWin(false);
			WinEffect.Start();
			WinSound.Play();
			break;
		// Undefined sets only the text: no sound plays, and the win effect is left in whatever
		// state it had.
		case GameResult.Undefined:
			Content.text = Localization.Get("undefinedResult");
			break;
		}
	}
	
	public void CloseDialog()
	{
		if (Setting.IsViewer)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Application.LoadLevel("Menu");
		}
	}
}
