/*
 * Two-sided bet record with thirteen public fields, each mirrored by a get/set property. It pairs
 * each side's values: player ids, chosen players, stakes mise1 and mise2, and statuses statut1 and
 * statut2. It also holds the match id, the date and time, and a remark. The class has no
 * Serializable attribute. The setters store values as given, so nothing keeps the two sides
 * consistent.
 */
using UnityEngine;

public class Pari
{
	public string id;
	public string idmatch;
	public string idjoueur1;
	public string idjoueur2;
	public string joueurchoisi1;
	public string joueurchoisi2;
	public string datepari;
	public Time heurepari;
	public double mise1;
	public double mise2;
	public string remarque;
	public string statut1;
	public string statut2;

	public string Id
	{
		get { return id; }
		set { id = value; }
	}

	public string Idmatch
	{
		get { return idmatch; }
		set { idmatch = value; }
	}

	public string Idjoueur1
	{
		get { return idjoueur1; }
		set { idjoueur1 = value; }
	}

	public string Idjoueur2
	{
		get { return idjoueur2; }
		set { idjoueur2 = value; }
	}

	public string Joueurchoisi1
	{
		get { return joueurchoisi1; }
		set { joueurchoisi1 = value; }
	}

	public string Joueurchoisi2
	{
		get { return joueurchoisi2; }
		set { joueurchoisi2 = value; }
	}

	public string Datepari
	{
		get { return datepari; }
		set { datepari = value; }
	}

	public Time Heurepari
	{
		get { return heurepari; }
		set { heurepari = value; }
	}

	public double Mise1
	{
		get { return mise1; }
		set { mise1 = value; }
	}

	public double Mise2
	{
		get { return mise2; }
		set { mise2 = value; }
	}

	public string Remarque
	{
		get { return remarque; }
		set { remarque = value; }
	}

	public string Statut1
	{
		get { return statut1; }
		set { statut1 = value; }
	}

	public string Statut2
	{
		get { return statut2; }
		set { statut2 = value; }
	}
}
