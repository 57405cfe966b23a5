// Stand-in for the chess engine (CuckooEngine): the rules of chess are real; the engine's search
// is replaced by computerMove, which plays the first legal move.
using System.Collections.Generic;
using System.Linq;

namespace CuckooEngine
{
	public interface GUIInterface
	{
		void requestPromotePiece();
	}

	public enum PromoteChoice { Queen, Rook, Bishop, Knight }

	public enum GameState { Alive, WhiteMated, BlackMated, WhiteStalemated, BlackStalemated, DrawRep, Draw50, DrawNoMate }

	/// <summary>Squares 0..63 with a1 = 0; pieces 1 K, 2 Q, 3 R, 4 B, 5 N, 6 P, black + 6.</summary>
	public class Move
	{
		public int from, to, promoteTo, captured;
	}

	public class ChessController
	{
		const string START = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
		static readonly int[][] ORTHOGONAL = { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } };
		static readonly int[][] DIAGONAL = { new[] { 1, 1 }, new[] { 1, -1 }, new[] { -1, 1 }, new[] { -1, -1 } };
		static readonly int[][] KING = ORTHOGONAL.Concat(DIAGONAL).ToArray();
		static readonly int[][] KNIGHT = { new[] { 1, 2 }, new[] { 2, 1 }, new[] { 2, -1 }, new[] { 1, -2 }, new[] { -1, -2 }, new[] { -2, -1 }, new[] { -2, 1 }, new[] { -1, 2 } };

		class Position
		{
			public int[] sq = new int[64];
			public bool white = true;
			public int castle; // 1 white short, 2 white long, 4 black short, 8 black long
			public int ep = -1;
			public int half;

			public Position Copy()
			{
				Position p = (Position)MemberwiseClone();
				p.sq = (int[])sq.Clone();
				return p;
			}

			public string Key() => string.Join(",", sq) + white + castle + ep;
		}

		readonly GUIInterface gui;
		Position pos;
		readonly List<(Position before, Move move)> played = new List<(Position, Move)>();
		readonly List<Move> undone = new List<Move>();
		Move pending;

		public ChessController(GUIInterface gui)
		{
			this.gui = gui;
			newGame(null);
		}

		/// <summary>Starts from a FEN position, or the start position when fen is null.</summary>
		public void newGame(string fen)
		{
			string[] f = (fen ?? START).Split(' ');
			pos = new Position();
			string[] ranks = f[0].Split('/');
			for (int r = 0; r < 8; r++)
			{
				int file = 0;
				foreach (char c in ranks[7 - r])
				{
					if (char.IsDigit(c)) file += c - '0';
					else pos.sq[r * 8 + file++] = "KQRBNP".IndexOf(char.ToUpper(c)) + 1 + (char.IsLower(c) ? 6 : 0);
				}
			}
			pos.white = f.Length < 2 || f[1] == "w";
			string castle = f.Length > 2 ? f[2] : "-";
			for (int i = 0; i < 4; i++) if (castle.Contains("KQkq"[i])) pos.castle |= 1 << i;
			if (f.Length > 3 && f[3] != "-") pos.ep = f[3][0] - 'a' + (f[3][1] - '1') * 8;
			if (f.Length > 4) pos.half = int.Parse(f[4]);
			played.Clear();
			undone.Clear();
			pending = null;
		}

		public int[] getBoard() => (int[])pos.sq.Clone();

		public bool whiteMove() => pos.white;

		public bool inCheck() => InCheck(pos, pos.white);

		public List<Move> getLegalMoves(int from) => Legal(pos).FindAll(m => m.from == from);

		/// <summary>Null when illegal, or when a promotion waits for reportPromotePiece (promoteTo 0).</summary>
		public Move makeHumanMove(int from, int to, int promoteTo)
		{
			Move m = Legal(pos).Find(x => x.from == from && x.to == to);
			if (m == null) return null;
			if (m.promoteTo != 0)
			{
				if (promoteTo == 0)
				{
					pending = m;
					gui.requestPromotePiece();
					return null;
				}
				m.promoteTo = promoteTo;
			}
			Play(m);
			return m;
		}

		public Move reportPromotePiece(PromoteChoice choice)
		{
			Move m = pending;
			if (m == null) return null;
			pending = null;
			m.promoteTo = (int)choice + 2 + (pos.white ? 0 : 6);
			Play(m);
			return m;
		}

		public Move undoMove()
		{
			pending = null;
			if (played.Count == 0) return null;
			(Position before, Move m) = played[played.Count - 1];
			played.RemoveAt(played.Count - 1);
			pos = before;
			undone.Add(m);
			return m;
		}

		public Move redoMove()
		{
			if (undone.Count == 0) return null;
			Move m = undone[undone.Count - 1];
			undone.RemoveAt(undone.Count - 1);
			played.Add((pos, m));
			pos = Apply(pos, m);
			return m;
		}

		public Move computerMove()
		{
			List<Move> moves = Legal(pos);
			if (moves.Count == 0) return null;
			Play(moves[0]);
			return moves[0];
		}

		public GameState getGameState()
		{
			if (Legal(pos).Count == 0)
			{
				if (inCheck()) return pos.white ? GameState.WhiteMated : GameState.BlackMated;
				return pos.white ? GameState.WhiteStalemated : GameState.BlackStalemated;
			}
			string key = pos.Key();
			if (played.Count(p => p.before.Key() == key) >= 2) return GameState.DrawRep;
			if (pos.half >= 100) return GameState.Draw50;
			int[] rest = pos.sq.Where(p => p != 0 && Type(p) != 1).ToArray();
			if (rest.Length == 0 || rest.Length == 1 && (Type(rest[0]) == 4 || Type(rest[0]) == 5)) return GameState.DrawNoMate;
			return GameState.Alive;
		}

		void Play(Move m)
		{
			played.Add((pos, m));
			pos = Apply(pos, m);
			undone.Clear();
		}

		static int Type(int piece) => (piece - 1) % 6 + 1;

		static bool IsWhite(int piece) => piece >= 1 && piece <= 6;

		static bool On(int file, int rank) => file >= 0 && file < 8 && rank >= 0 && rank < 8;

		static Position Apply(Position p, Move m)
		{
			Position q = p.Copy();
			int piece = p.sq[m.from];
			q.sq[m.to] = m.promoteTo != 0 ? m.promoteTo : piece;
			q.sq[m.from] = 0;
			if (Type(piece) == 6 && m.to == p.ep) q.sq[m.to % 8 + m.from / 8 * 8] = 0;
			if (Type(piece) == 1 && System.Math.Abs(m.to - m.from) == 2)
			{
				int rookFrom = m.to > m.from ? m.from + 3 : m.from - 4, rookTo = (m.from + m.to) / 2;
				q.sq[rookTo] = q.sq[rookFrom];
				q.sq[rookFrom] = 0;
			}
			foreach (int s in new[] { m.from, m.to })
				q.castle &= s == 4 ? ~3 : s == 60 ? ~12 : s == 7 ? ~1 : s == 0 ? ~2 : s == 63 ? ~4 : s == 56 ? ~8 : ~0;
			q.ep = Type(piece) == 6 && System.Math.Abs(m.to - m.from) == 16 ? (m.from + m.to) / 2 : -1;
			q.half = Type(piece) == 6 || m.captured != 0 ? 0 : p.half + 1;
			q.white = !p.white;
			return q;
		}

		static bool InCheck(Position p, bool white)
		{
			int king = System.Array.IndexOf(p.sq, white ? 1 : 7);
			return king >= 0 && Attacked(p, king, !white);
		}

		/// <summary>Whether a piece of the side byWhite attacks square s.</summary>
		static bool Attacked(Position p, int s, bool byWhite)
		{
			int f = s % 8, r = s / 8, side = byWhite ? 0 : 6;
			int pawnRank = byWhite ? r - 1 : r + 1;
			foreach (int df in new[] { -1, 1 })
				if (On(f + df, pawnRank) && p.sq[pawnRank * 8 + f + df] == 6 + side) return true;
			foreach (int[] d in KNIGHT)
				if (On(f + d[0], r + d[1]) && p.sq[(r + d[1]) * 8 + f + d[0]] == 5 + side) return true;
			foreach (int[] d in KING)
				if (On(f + d[0], r + d[1]) && p.sq[(r + d[1]) * 8 + f + d[0]] == 1 + side) return true;
			foreach (int[] d in KING)
			{
				for (int x = f + d[0], y = r + d[1]; On(x, y); x += d[0], y += d[1])
				{
					int piece = p.sq[y * 8 + x];
					if (piece == 0) continue;
					bool straight = d[0] == 0 || d[1] == 0;
					if (piece == 2 + side || piece == (straight ? 3 : 4) + side) return true;
					break;
				}
			}
			return false;
		}

		static List<Move> Legal(Position p)
		{
			List<Move> moves = new List<Move>();
			for (int s = 0; s < 64; s++)
				if (p.sq[s] != 0 && IsWhite(p.sq[s]) == p.white) Generate(p, s, moves);
			return moves.FindAll(m => !InCheck(Apply(p, m), p.white));
		}

		static void Generate(Position p, int s, List<Move> moves)
		{
			int piece = p.sq[s], type = Type(piece), f = s % 8, r = s / 8;
			if (type == 6)
			{
				int dir = p.white ? 1 : -1;
				if (On(f, r + dir) && p.sq[s + dir * 8] == 0)
				{
					Add(p, s, s + dir * 8, moves);
					if ((r == 1 || r == 6) && On(f, r + 2 * dir) && p.sq[s + dir * 16] == 0) Add(p, s, s + dir * 16, moves);
				}
				foreach (int df in new[] { -1, 1 })
				{
					int t = s + dir * 8 + df;
					if (On(f + df, r + dir) && (p.sq[t] != 0 && IsWhite(p.sq[t]) != p.white || t == p.ep)) Add(p, s, t, moves);
				}
				return;
			}
			bool slides = type == 2 || type == 3 || type == 4;
			int[][] dirs = type == 5 ? KNIGHT : type == 3 ? ORTHOGONAL : type == 4 ? DIAGONAL : KING;
			foreach (int[] d in dirs)
			{
				for (int x = f + d[0], y = r + d[1]; On(x, y); x += d[0], y += d[1])
				{
					int t = y * 8 + x;
					if (p.sq[t] == 0 || IsWhite(p.sq[t]) != p.white) Add(p, s, t, moves);
					if (p.sq[t] != 0 || !slides) break;
				}
			}
			int home = p.white ? 4 : 60, rights = p.white ? p.castle & 3 : p.castle >> 2 & 3;
			if (type != 1 || s != home || InCheck(p, p.white)) return;
			if ((rights & 1) != 0 && p.sq[s + 1] == 0 && p.sq[s + 2] == 0 && !Attacked(p, s + 1, !p.white)) Add(p, s, s + 2, moves);
			if ((rights & 2) != 0 && p.sq[s - 1] == 0 && p.sq[s - 2] == 0 && p.sq[s - 3] == 0 && !Attacked(p, s - 1, !p.white)) Add(p, s, s - 2, moves);
		}

		static void Add(Position p, int from, int to, List<Move> moves)
		{
			bool pawn = Type(p.sq[from]) == 6;
			int captured = pawn && to == p.ep ? (p.white ? 12 : 6) : p.sq[to];
			int promote = pawn && (to / 8 == 0 || to / 8 == 7) ? (p.white ? 2 : 8) : 0;
			moves.Add(new Move { from = from, to = to, promoteTo = promote, captured = captured });
		}
	}
}
