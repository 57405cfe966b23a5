/*
 * Keeps a stack of 32 inactive piece objects cloned from a prototype. Obtain pops the most
 * recently freed one and activates it, and Free deactivates a piece and pushes it back. InPool
 * marks membership, so a piece is never listed twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class PiecePool {
	private List<Piece> pools;
	
	public PiecePool(GameObject piecePrototype)
	{
		pools = new List<Piece>(32);
		for (int i = 0; i < 32; ++i)
		{	
			GameObject go = (GameObject)GameObject.Instantiate(piecePrototype);
			Free (go);
		}
	}
	
	public GameObject Obtain()
	{
		// The pool must hold a piece: with an empty list the index is -1 and List throws.
		Piece p = pools[pools.Count - 1];
		pools.RemoveAt(pools.Count - 1);
		p.gameObject.SetActive(true);
		if (!p.InPool)
		{
			Debug.LogError("Wtf, piece is not in pool to obtain");
		}
		p.InPool = false;
		
		return p.gameObject;
	}
	
	public void Free(GameObject p)
	{
		Piece piece = p.GetComponent<Piece>();
		Free(piece);
	}
	
	public void Free(Piece piece)
	{
		if (piece == null)
			return;
		piece.gameObject.SetActive(false);
		if (piece.InPool)
		{
			Debug.LogError("Wtf, piece is already in pool to free");
		}
		if (!piece.InPool)
		{
			piece.InPool = true;
			pools.Add(piece);
		}
	}
	
	public void UpdateSize(float ratio)
	{
		foreach (Piece p in pools)
		{
			UISprite sprite = p.GetComponent<UISprite>();
			// Scales only pieces currently in the pool, truncating to int: width 101 with ratio
			// 0.5 becomes 50.
			sprite.width = (int)(sprite.width * ratio);
			sprite.height = (int)(sprite.height * ratio);
		}
	}
}
