/*
 * Serializable movement row, with the date and time as strings plus the player's full name.
 */
using UnityEngine;

[System.Serializable]
public class MouvementJetonVue
{
	public string id;
	public string idjoueur;
	public string val;
	public string datemj;
	public string heuremj;
	public double debit;
	public double credit;
	public double situation;
	public string refobject;
	public string nomcompletjoueur;
}
