/*
 * Holds one token sale record as nine public fields, each mirrored by a get/set property with no
 * checks. It has the same shape as AchatJeton, with vj in place of aj in the field names.
 */
using UnityEngine;

[System.Serializable]
public class VenteJeton
{
	public string id;
	public string idjoueur;
	public string iddevise;
	public string datevj;
	public Time heurevj;
	public double montantvj;
	public double qtejeton;
	public string remarque;
	public string statut;

	public string Id
	{
		get { return id; }
		set { id = value; }
	}

	public string Idjoueur
	{
		get { return idjoueur; }
		set { idjoueur = value; }
	}

	public string Iddevise
	{
		get { return iddevise; }
		set { iddevise = value; }
	}

	public string Datevj
	{
		get { return datevj; }
		set { datevj = value; }
	}

	public Time Heurevj
	{
		get { return heurevj; }
		set { heurevj = value; }
	}

	public double Montantvj
	{
		get { return montantvj; }
		set { montantvj = value; }
	}

	public double Qtejeton
	{
		get { return qtejeton; }
		set { qtejeton = value; }
	}

	public string Remarque
	{
		get { return remarque; }
		set { remarque = value; }
	}

	public string Statut
	{
		get { return statut; }
		set { statut = value; }
	}
}
