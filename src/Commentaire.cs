/*
 * Comment record: ids for the challenge and the player, the text, and the date and time. texte is
 * private and reached only through Texte.
 */
using UnityEngine;

public class Commentaire
{
	public string id;
	public string iddefi;
	public string idjoueur;
	private string texte;
	public string datecom;
	public string heurecom;

	public string Id
	{
		get { return id; }
		set { id = value; }
	}

	public string Iddefi
	{
		get { return iddefi; }
		set { iddefi = value; }
	}

	public string Idjoueur
	{
		get { return idjoueur; }
		set { idjoueur = value; }
	}

	public string Datecom
	{
		get { return datecom; }
		set { datecom = value; }
	}

	public string Heurecom
	{
		get { return heurecom; }
		set { heurecom = value; }
	}

	public string Texte
	{
		get { return texte; }
		set { texte = value; }
	}
}
