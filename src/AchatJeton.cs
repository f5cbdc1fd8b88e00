/*
 * Holds one token purchase record as nine public fields, each mirrored by a get/set property that
 * reads or writes the field directly with no checks. VenteJeton in src/VenteJeton.cs has the same
 * shape.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity's serializer, for example JsonUtility, fill the public fields directly,
/// so the properties are only a second way in.
/// </summary>
[System.Serializable]
public class AchatJeton
{
	public string id;
	public string idjoueur;
	public string iddevise;
	public string dateaj;
	public Time heureaj;
	public double montantaj;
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

	public string Dateaj
	{
		get { return dateaj; }
		set { dateaj = value; }
	}

	public Time Heureaj
	{
		get { return heureaj; }
		set { heureaj = value; }
	}

	public double Montantaj
	{
		get { return montantaj; }
		set { montantaj = value; }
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
