/*
 * Serializable display row for a challenge: game label, player names, pseudo, photo, match status
 * and comment count. All seven are strings, nbcom included, and each has a plain get/set property.
 */
using UnityEngine;

[System.Serializable]
public class DefiVue
{
	public string libellejeu;
	public string nom;
	public string prenom;
	public string pseudo;
	public string photo;
	public string statutmatch;
	public string nbcom;

	public string Libellejeu
	{
		get { return libellejeu; }
		set { libellejeu = value; }
	}

	public string Nom
	{
		get { return nom; }
		set { nom = value; }
	}

	public string Prenom
	{
		get { return prenom; }
		set { prenom = value; }
	}

	public string Pseudo
	{
		get { return pseudo; }
		set { pseudo = value; }
	}

	public string Photo
	{
		get { return photo; }
		set { photo = value; }
	}

	public string Statutmatch
	{
		get { return statutmatch; }
		set { statutmatch = value; }
	}

	public string Nbcom
	{
		get { return nbcom; }
		set { nbcom = value; }
	}
}
