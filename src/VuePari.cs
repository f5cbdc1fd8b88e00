/*
 * Serializable bet display row with fields only, no properties. DataStore.paris holds a list of
 * these, with names and pseudos for both bettors and their chosen players.
 */
using UnityEngine;

[System.Serializable]
public class VuePari
{
	public string id;
	public string idmatch;
	public string idjoueur1;
	public string nomj1;
	public string pseudoj1;
	public string idjoueur2;
	public string nomj2;
	public string pseudoj2;
	public string nomj1choisi;
	public string pseudoj1choisi;
	public string nomj2choisi;
	public string pseudoj2choisi;
	public string datepari;
	public Time heurepari;
	public double mise1;
	public double mise2;
	public string statut1;
	public string statut2;
	public string idjeu;
}
