/*
 * Sets up one game from command-line options and lets a text host drive it. Commands name squares
 * such as e2: Local turns a square into a board-local position, At finds the component nearest
 * that spot, and Do sends the UICamera notifications a touch would send. Screen prints the board
 * and the visible interface as text, and Animating and Busy tell the caller when the next command
 * may be taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's side of one game: the options, the scene, the frames, the typed commands and the
/// printed screen.
/// </summary>
public class Session
{
	public readonly Scene Scene;
	/// <summary>
	/// Time.time before which Busy stays true; the wait command sets it.
	/// </summary>
	float resumeAt;
	/// <summary>
	/// Do sets this to 3 and each Step takes one off, so the two frames after any command count as
	/// animating, even when the command failed.
	/// </summary>
	int settleFrames;

	/// <summary>Options: --challenge N, --server HOST:PORT --user NAME [--watch], --mobile.</summary>
	public Session(params string[] args)
	{
		Host.Clear();
		Application.loadedLevelName = "Game";
		// --challenge takes the next argument as the level index; without it the level is 0.
		int challenge = Array.IndexOf(args, "--challenge");
		Setting.IsChallenge = challenge >= 0;
		Setting.ChallengeLevel = challenge >= 0 ? int.Parse(args[challenge + 1]) : 0;
		Setting.IsViewer = args.Contains("--watch");
		Application.isMobilePlatform = args.Contains("--mobile");
		Scene = Scene.Build();

		// Without --server the game stays offline. With it, HOST:PORT is split at ':', the name
		// after --user goes to Connect, and --watch chooses Watch over Play.
		int server = Array.IndexOf(args, "--server");
		if (server < 0)
			return;
		string[] address = args[server + 1].Split(':');
		NetworkService service = NetworkService.GetInstance();
		service.Connect(address[0], int.Parse(address[1]), args[Array.IndexOf(args, "--user") + 1]);
		if (Setting.IsViewer)
			service.Watch();
		else
			service.Play();
	}

	/// <summary>While a tween runs or a command has just been taken.</summary>
	public bool Animating => settleFrames > 0 || Visible().Any(g => g.GetComponent<UITweener>() is UITweener t && t.enabled);

	/// <summary>While animating or a wait lasts: no command is taken.</summary>
	public bool Busy => Animating || Time.time < resumeAt;

	public void Step()
	{
		settleFrames--;
		Host.Step(1f / 30);
	}

	/// <summary>
	/// Maps a square to its board-local centre: e2 gives x = (4 - 3.5) * 50 = 25 and y = (1 - 3.5)
	/// * 50 = -125.
	/// </summary>
	static Vector3 Local(string square) => new Vector3((square[0] - 'a' - 3.5f) * Scene.CELL, (square[1] - '1' - 3.5f) * Scene.CELL, 0);

	/// <summary>
	/// On a flipped board each square appears at the point mirrored through the centre, so drag
	/// vectors come out as seen on screen.
	/// </summary>
	Vector3 OnScreen(string square) => Scene.Board.Flip ? new Vector3() - Local(square) : Local(square);

	T At<T>(string square) where T : Component
	{
		List<T> found = new List<T>();
		Scene.Board.transform.GetComponentsInChildren(found);
		// Returns the first component in hierarchy order that lies within half a cell (25 units)
		// of the square's centre, skipping the Board itself.
		return found.FirstOrDefault(c => c.gameObject != Scene.Board.gameObject && Vector3.Distance(c.transform.localPosition, Local(square)) < Scene.CELL / 2);
	}

	/// <summary>Runs one command; returns why it could not, or null.</summary>
	public string Do(string line)
	{
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		string[] squares = arg.Split(' ');
		settleFrames = 3;
		switch (words[0])
		{
		case "drag":
			Piece piece = At<Piece>(squares[0]);
			if (piece == null)
				return "No piece on " + squares[0];
			Vector3 delta = OnScreen(squares[1]) - OnScreen(squares[0]);
			UICamera.Notify(piece.gameObject, "OnDragStart", null);
			UICamera.Notify(piece.gameObject, "OnDrag", new Vector2(delta.x, delta.y));
			Component under = (Component)At<PossibleMovePoint>(squares[1]) ?? At<Piece>(squares[1]);
			bool onBoard = Math.Abs(Local(squares[1]).x) < Scene.CELL * 4 && Math.Abs(Local(squares[1]).y) < Scene.CELL * 4;
			// The drop target is a move point or another piece on the target square; failing that,
			// it is the Board when the square lies inside it, and otherwise the root. For "drag e2
			// e9", e9 has y = 225, which is beyond 200, so the root is hovered.
			UICamera.hoveredObject = under != null && under != piece ? under.gameObject : onBoard ? Scene.Board.gameObject : Scene.Root;
			UICamera.Notify(piece.gameObject, "OnDragEnd", null);
			return null;
		case "click":
			Piece clicked = At<Piece>(arg);
			if (clicked == null)
				return "No piece on " + arg;
			UICamera.Notify(clicked.gameObject, "OnClick", null);
			return null;
		case "point":
			PossibleMovePoint point = At<PossibleMovePoint>(arg);
			if (point == null)
				return "No move point on " + arg;
			UICamera.Notify(point.gameObject, "OnSelect", true);
			return null;
		case "press":
			// When several visible objects share a name, the last in hierarchy order wins, so a
			// dialog built later takes priority over an earlier one.
			GameObject button = Visible().LastOrDefault(g => g.name == arg && (g.GetComponent<UIButton>() != null || g.GetComponent<PromotePiece>() != null));
			if (button == null)
				return "No button " + arg;
			UICamera.Notify(button, "OnClick", null);
			UICamera.Notify(button, "OnSelect", true);
			return null;
		case "type":
			Scene.ChatDialog.Input.text = arg;
			return null;
		case "wait":
			// Uses the invariant culture so that "0.5" parses the same way everywhere.
			resumeAt = Time.time + float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
			return null;
		}
		return "Unknown command " + words[0];
	}

	/// <summary>The active objects not scaled to zero, in the order of the hierarchy.</summary>
	public List<GameObject> Visible()
	{
		List<GameObject> result = new List<GameObject>();
		foreach (GameObject root in Host.Roots)
			AddVisible(root, result);
		return result;
	}

	static void AddVisible(GameObject g, List<GameObject> result)
	{
		// A hidden or zero-scaled object hides its whole subtree, because its children are never
		// visited.
		if (!g.activeSelf || g.transform.localScale.x == 0 || g.transform.localScale.y == 0)
			return;
		result.Add(g);
		for (int i = 0; i < g.transform.childCount; i++)
			AddVisible(g.transform.GetChild(i).gameObject, result);
	}

	/// <summary>The board as seen, then each visible button, label and sprite.</summary>
	public string Screen()
	{
		StringBuilder text = new StringBuilder();
		bool flip = Scene.Board.Flip;
		const string files = "abcdefgh";
		text.AppendLine("   " + string.Join(" ", (flip ? files.Reverse() : files).Select(c => c + " ")));
		for (int row = 0; row < 8; row++)
		{
			int rank = flip ? row : 7 - row;
			text.Append(rank + 1).Append("  ");
			for (int column = 0; column < 8; column++)
			{
				string square = "" + files[flip ? 7 - column : column] + (rank + 1);
				Piece piece = At<Piece>(square);
				bool turned = piece != null && (piece.transform.localRotation.z + Scene.Board.transform.localRotation.z) % 360 == 180;
				// A star after a square marks a move point; an apostrophe marks a piece whose
				// rotation plus the board's comes to 180.
				text.Append(piece == null ? '.' : " KQBRNPkqbrnp"[(int)piece.GetPieceType()]);
				text.Append(At<PossibleMovePoint>(square) != null ? "* " : turned ? "' " : "  ");
			}
			text.AppendLine();
		}

		foreach (GameObject g in Visible())
		{
			// The board is already drawn above, so the board and its direct children are left out
			// of the list.
			if (g.transform.parent == Scene.Board.transform || g == Scene.Board.gameObject)
				continue;
			UILabel label = g.GetComponent<UILabel>();
			UISprite sprite = g.GetComponent<UISprite>();
			if (g.GetComponent<UIButton>() != null)
				text.AppendLine("[" + g.name + "]");
			else if (label != null && label.text.Length > 0)
				text.AppendLine(g.name + ": " + label.text.Replace("\n", " | "));
			else if (sprite != null && sprite.spriteName.Length > 0)
				text.AppendLine(g.name + " <" + sprite.spriteName + ">");
		}
		return text.ToString();
	}
}
