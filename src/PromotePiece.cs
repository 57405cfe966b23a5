/*
 * Forwards a selection on a promotion choice to the PromotePanel method that matches its
 * PromoteChoice field; deselection and unlisted values do nothing.
 */
using UnityEngine;

using Engine = CuckooEngine;

public class PromotePiece : MonoBehaviour 
{
	public Engine.PromoteChoice PromoteChoice;
	public PromotePanel PromotePanel;
	
	private void OnSelect(bool selected)
	{
		if (selected)
		{
			switch (PromoteChoice)
			{
			case Engine.PromoteChoice.Queen:
				PromotePanel.PromoteToQueen();
				break;
			case Engine.PromoteChoice.Bishop:
				PromotePanel.PromoteToBishop();
				break;
			case Engine.PromoteChoice.Knight:
				PromotePanel.PromoteToKnight();
				break;
			case Engine.PromoteChoice.Rook:
				PromotePanel.PromoteToRook();
				break;
			}
		}
	}
}
