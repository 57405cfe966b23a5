/*
 * Builds the whole game screen in code and wires every reference between its scripts: both player
 * panels, the board with its corners and templates, the two top menus, and the dialogs. Each
 * private helper creates one child under a parent and returns the component its caller needs, so
 * Build reads as a tree. Everything is made while the root is inactive, and the root is switched
 * on only after the last reference is set.
 */
using UnityEngine;

/// <summary>
/// The game scene as the Unity editor holds it: every object the scripts' fields need, wired as
/// the inspector would. It is built under an inactive root that is then activated, so that each
/// Awake finds its fields set.
/// </summary>
public class Scene
{
	/// <summary>
	/// Side of one square in local units. The corners sit four cells from the centre (±200), and
	/// Session maps squares with the same value, so the centre of a1 is at (-175, -175).
	/// </summary>
	public const float CELL = 50;

	public GameObject Root;
	public Board Board;
	public ChatDialog ChatDialog;

	/// <summary>
	/// Creates a child at (x, y) in the parent's local space, with z always 0; every other helper
	/// builds on this one.
	/// </summary>
	static GameObject Add(string name, GameObject parent, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static T Add<T>(string name, GameObject parent, float x = 0, float y = 0) where T : Component, new()
	{
		return Add(name, parent, x, y).AddComponent<T>();
	}

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	static UISprite Sprite(string name, GameObject parent, string sprite = "")
	{
		UISprite s = Add<UISprite>(name, parent);
		s.spriteName = sprite;
		return s;
	}

	/// <summary>
	/// Callbacks are added to onClick in the order given, so the friend button adds the friend
	/// before hiding itself. It returns the GameObject, so callers that need the UIButton fetch it
	/// with GetComponent.
	/// </summary>
	static GameObject Button(string name, GameObject parent, params EventDelegate.Callback[] callbacks)
	{
		UIButton button = Add<UIButton>(name, parent);
		foreach (EventDelegate.Callback callback in callbacks)
			button.onClick.Add(new EventDelegate(callback));
		return button.gameObject;
	}

	/// <summary>
	/// Deactivates the object and returns it, so it can wrap a creation call; an object hidden this
	/// way stays off when the root is activated.
	/// </summary>
	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// The MenuButton's own object gets a UIButton that calls Toggle. The panel background, 360
	/// wide, holds the grid that callers fill and a TweenScale that starts disabled, runs for 0.3
	/// seconds and calls OnTweenEnd when it finishes. Session counts an enabled tweener as
	/// animation and holds commands until it stops.
	/// </summary>
	static MenuButton Menu(string name, GameObject parent, string panel)
	{
		MenuButton menu = Add<MenuButton>(name, parent);
		menu.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(menu.Toggle));
		UISprite bg = menu.Bg = Sprite(panel, menu.gameObject, "MenuBg");
		bg.width = 360;
		menu.Grid = Add<UIGrid>(panel + "Grid", bg.gameObject);
		menu.MenuScale = bg.gameObject.AddComponent<TweenScale>();
		menu.MenuScale.enabled = false;
		menu.MenuScale.duration = 0.3f;
		menu.MenuScale.onFinished.Add(new EventDelegate(menu.OnTweenEnd));
		return menu;
	}

	/// <summary>
	/// One player panel, at x = -500 for Left and 500 for Right. The clock, mask, chat and friend
	/// buttons share one OnlineStuff group, which Build later hands to GameOnlineControl as a unit.
	/// Only the left panel is marked PlayerPanel.
	/// </summary>
	static Profile Panel(string side, GameObject parent, float x, ChatPopUp popUp, GameOnlineControl control)
	{
		Profile p = Add<Profile>(side + "Panel", parent, x, 0);
		GameObject go = p.gameObject;
		p.Avatar = Sprite(side + "Avatar", go);
		p.Avatar.gameObject.AddComponent<AvatarLoader>();
		p.Piece = Sprite(side + "Side", go);
		p.Name = Label(side + "Name", go, side == "Left" ? "White" : "Black");
		p.Status = Label(side + "Status", go);
		GameObject online = Add("OnlineStuff" + side, go);
		p.Clock = Label(side + "Clock", online);
		p.AvatarMask = Sprite(side + "Mask", online, "Mask");
		Hidden(p.AvatarMask.gameObject);
		p.Chat = Button("Chat" + side, online, popUp.OpenChatDialog).GetComponent<UIButton>();
		EventDelegate.Callback hide = side == "Left" ? (EventDelegate.Callback)control.HideLeftFriendBtn : control.HideRightFriendBtn;
		// The delegate reads p.TheUID when clicked, so it adds whichever player the panel shows at
		// that moment.
		p.AddFriend = Button("Friend" + side, online, delegate { popUp.AddFriend(p.TheUID); }, hide).GetComponent<UIButton>();
		p.WarningSound = Add<AudioSource>("WarningSound", go);
		p.PlayerPanel = side == "Left";
		return p;
	}

	static PlayerStatusController Status(string side, GameObject parent)
	{
		PlayerStatusController status = Add<PlayerStatusController>(side + "StatusIcons", parent);
		status.Thinking = Sprite(side + "Thinking", status.gameObject, "Thinking").gameObject;
		status.Waiting = Sprite(side + "Waiting", status.gameObject, "Waiting").gameObject;
		status.Danger = Sprite(side + "Danger", status.gameObject, "Danger").gameObject;
		return status;
	}

	/// <summary>
	/// A button whose background sprite and label are its own children, handed to ButtonResizer.
	/// </summary>
	static ButtonResizer Resizer(string name, GameObject parent, EventDelegate.Callback callback)
	{
		GameObject go = Button(name, parent, callback);
		ButtonResizer resizer = go.AddComponent<ButtonResizer>();
		resizer.Background = Sprite(name + "Bg", go);
		resizer.Label = Label(name + "Label", go);
		return resizer;
	}

	public static Scene Build()
	{
		Scene scene = new Scene();
		GameObject root = scene.Root = new GameObject("Screen");
		root.SetActive(false);
		GameContainer container = root.AddComponent<GameContainer>();
		GameOnlineControl control = Add<GameOnlineControl>("GameOnlineControl", root);
		ChatPopUp popUp = Add<ChatPopUp>("ChatPopUp", root);

		Profile left = Panel("Left", root, -500, popUp, control);
		Profile right = Panel("Right", root, 500, popUp, control);
		PlayerStatusController leftStatus = Status("Left", root);
		PlayerStatusController rightStatus = Status("Right", root);

		GameObject boardObject = Add("Board", root);
		boardObject.tag = "Board";
		Board board = scene.Board = boardObject.AddComponent<Board>();
		// edge = 200, so the corner markers sit at (±200, ±200), the outer edges of eight 50-unit
		// squares centred on the Board object.
		float edge = CELL * 4;
		board.TopLeft = Add("TopLeft", boardObject, -edge, edge).transform;
		board.TopRight = Add("TopRight", boardObject, edge, edge).transform;
		board.BottomLeft = Add("BottomLeft", boardObject, -edge, -edge).transform;
		board.BottomRight = Add("BottomRight", boardObject, edge, -edge).transform;
		// A hidden template piece with its sprite, three sound sources and drag handler; Board
		// passes it on to BoardData as PiecePrototype.
		GameObject piece = Hidden(Add("Piece", boardObject));
		piece.tag = "Piece";
		Piece pieceScript = piece.AddComponent<Piece>();
		pieceScript.Sprite = piece.AddComponent<UISprite>();
		pieceScript.MoveSound = Add<AudioSource>("MoveSound", piece);
		pieceScript.CapturedSound = Add<AudioSource>("CapturedSound", piece);
		pieceScript.WrongSound = Add<AudioSource>("WrongSound", piece);
		piece.AddComponent<PieceDragAndDrop>();
		board.PiecePrototype = piece;
		// Hidden template for the move markers; Board.Start clones one per cell from it and
		// parents each clone to the board.
		GameObject point = Hidden(Add("MovePoint", boardObject));
		point.tag = "MovePoint";
		point.AddComponent<PossibleMovePoint>();
		board.MovePointPrototype = point;

		// The top row at (-300, 300) holds undo, redo, new match and the two drop-down menus.
		UIGrid top = control.TopGrid = Add<UIGrid>("TopGrid", root, -300, 300);
		control.UndoBtn = Button("Undo", top.gameObject, container.Undo);
		control.RedoBtn = Button("Redo", top.gameObject, container.Redo);
		// NewGameBtn is the label inside the NewMatch button, not the button itself.
		control.NewGameBtn = Label("NewMatchLabel", Button("NewMatch", top.gameObject, container.ReMatch));
		MenuButton menu = Menu("Menu", top.gameObject, "LeftMenu");
		Button("RotateBoard", menu.Grid.gameObject, container.RotateBoard);
		Button("RotateRed", menu.Grid.gameObject, container.RotateRed);
		Button("RotateBlack", menu.Grid.gameObject, container.RotateBlack);
		control.FbShareBtn = control.ShareFb = Button("Share", menu.Grid.gameObject, control.TakeAndShareScreenShot);
		Button("Quit", menu.Grid.gameObject, container.ToMenu);

		// The claims menu reuses Menu. A ClaimGrid on its background then gets the grid, the other
		// menu's background and three resizable claim buttons, and GameOnlineControl receives the
		// same three objects.
		control.OnlineMenu = Menu("Claims", top.gameObject, "ClaimMenu");
		ClaimGrid claims = control.OnlineMenu.Bg.gameObject.AddComponent<ClaimGrid>();
		claims.Grid = control.OnlineMenu.Grid;
		claims.LeftMenu = menu.Bg;
		claims.ClaimWin = Resizer("ClaimWin", claims.Grid.gameObject, container.ClaimWin);
		claims.ClaimDraw = Resizer("ClaimDraw", claims.Grid.gameObject, container.ClaimDraw);
		claims.ClaimLose = Resizer("ClaimLose", claims.Grid.gameObject, container.ClaimLose);
		control.ClaimWinBtn = claims.ClaimWin.gameObject;
		control.ClaimDrawBtn = claims.ClaimDraw.gameObject;
		control.ClaimLoseBtn = claims.ClaimLose.gameObject;

		control.ChallengePanelInfo = Add("ChallengePanel", root);
		control.ChallengeInfoLb = Label("ChallengeInfo", control.ChallengePanelInfo);
		// The clock's parent is the OnlineStuff group that Panel created for that side.
		control.OnlineStuffLeft = left.Clock.transform.parent.gameObject;
		control.OnlineStuffRight = right.Clock.transform.parent.gameObject;
		control.FriendBtnLeft = left.AddFriend.gameObject;
		control.FriendBtnRight = right.AddFriend.gameObject;
		control.ChatBtnLeft = left.Chat.gameObject;
		control.ChatBtnRight = right.Chat.gameObject;
		control.leftAvatar = left.Avatar.GetComponent<AvatarLoader>();
		control.rightAvatar = right.Avatar.GetComponent<AvatarLoader>();

		popUp.LeftChatPopUp = Label("LeftBubble", root);
		popUp.RightChatPopUp = Label("RightBubble", root);
		Hidden(popUp.LeftChatPopUp.gameObject);
		Hidden(popUp.RightChatPopUp.gameObject);
		popUp.AvatarLeft = left.Avatar;
		popUp.AvatarRight = right.Avatar;
		popUp.OnlineControl = control;

		PromotePanel promote = Add<PromotePanel>("PromotePanel", root);
		promote.board = board;
		promote.Queen = Promote("Queen", CuckooEngine.PromoteChoice.Queen, promote);
		promote.Rook = Promote("Rook", CuckooEngine.PromoteChoice.Rook, promote);
		promote.Bishop = Promote("Bishop", CuckooEngine.PromoteChoice.Bishop, promote);
		promote.Knight = Promote("Knight", CuckooEngine.PromoteChoice.Knight, promote);
		Hidden(promote.gameObject);

		GameOverDialog over = Add<GameOverDialog>("GameOverDialog", root);
		over.Title = Label("GameOverTitle", over.gameObject, "Game over");
		over.Content = Label("Result", over.gameObject);
		over.WinEffect = Add<WinEffect>("WinEffect", over.gameObject);
		over.WinEffect.gameObject.AddComponent<UISprite>();
		over.WinSound = Add<AudioSource>("WinSound", over.gameObject);
		over.DrawSound = Add<AudioSource>("DrawSound", over.gameObject);
		over.LoseSound = Add<AudioSource>("LoseSound", over.gameObject);
		over.OkBtn = Button("Ok", over.gameObject, over.CloseDialog);
		over.RematchBtn = Button("Rematch", over.gameObject, container.ReMatch);
		Hidden(over.gameObject);

		// Session's type command writes into this dialog's Input label, and Send and Close call
		// the dialog's own methods.
		ChatDialog chat = scene.ChatDialog = Add<ChatDialog>("ChatDialog", root);
		chat.Title = Label("ChatTitle", chat.gameObject);
		chat.History = Label("ChatHistory", chat.gameObject);
		chat.Input = Label("Input", chat.gameObject);
		Button("Send", chat.gameObject, chat.Send);
		Button("Close", chat.gameObject, chat.Close);
		Hidden(chat.gameObject);

		BusyDialog busy = control.BusyDialog = Add<BusyDialog>("BusyDialog", root);
		Label("BusyText", busy.gameObject, "Please wait...");
		Hidden(busy.gameObject);

		InfomationDialog info = Add<InfomationDialog>("InfoDialog", root);
		info.Title = Label("InfoTitle", info.gameObject);
		info.Content = Label("InfoContent", info.gameObject);
		info.Buttons = Add<UIGrid>("InfoButtons", info.gameObject);
		info.ButtonPrototype = Hidden(Add<UIButton>("InfoButton", info.gameObject).gameObject);
		Hidden(info.gameObject);

		// One InfomationDialog is shared by the container, the chat popup, the online control and
		// the board; one ChatDialog is shared by the container and the popup.
		container.InfoDialog = popUp.InfoDialog = control.InfoDialog = board.InfomationDialog = info;
		container.ChatDialog = popUp.ChatDialog = chat;
		container.board = board;
		board.PromotePanel = promote;
		board.GameOverDialog = over;
		board.GameOnlineControl = control;
		board.GameContainer = container;
		board.LeftProfile = left;
		board.RightProfile = right;
		board.LeftStatus = leftStatus;
		board.RightStatus = rightStatus;

		// This must stay the final step: a reference assigned after this line would still be null
		// when Awake runs.
		root.SetActive(true);
		return scene;
	}

	/// <summary>
	/// A promotion choice is a Piece with its own sprite plus a PromotePiece that names the choice
	/// and the panel. Session's press command finds it by name, such as Queen, because it carries a
	/// PromotePiece.
	/// </summary>
	static Piece Promote(string name, CuckooEngine.PromoteChoice choice, PromotePanel panel)
	{
		Piece piece = Add<Piece>(name, panel.gameObject);
		piece.Sprite = piece.gameObject.AddComponent<UISprite>();
		PromotePiece promote = piece.gameObject.AddComponent<PromotePiece>();
		promote.PromoteChoice = choice;
		promote.PromotePanel = panel;
		return piece;
	}
}
