/*
 * Token movement record with ten public fields, each mirrored by a get/set property. It holds an
 * id for the nature of the movement, the player, the date and time, the debit, credit and
 * situation amounts as doubles, a remark and a reference string. The class has no Serializable
 * attribute, and the properties compute nothing, so situation is stored as given rather than
 * derived from debit and credit.
 */
using UnityEngine;

public class MouvementJeton
{
	public string id;
	public string idnature;
	public string idjoueur;
	public string datemj;
	public Time heuremj;
	public double debit;
	public double credit;
	public double situation;
	public string remarque;
	public string refobject;

	public string Id
	{
		get { return id; }
		set { id = value; }
	}


	public string Idnature
	{
		get { return idnature; }
		set { idnature = value; }
	}

	public string Idjoueur
	{
		get { return idjoueur; }
		set { idjoueur = value; }
	}

	public string Datemj
	{
		get { return datemj; }
		set { datemj = value; }
	}

	public Time Heuremj
	{
		get { return heuremj; }
		set { heuremj = value; }
	}

	public double Debit
	{
		get { return debit; }
		set { debit = value; }
	}

	public double Credit
	{
		get { return credit; }
		set { credit = value; }
	}

	public double Situation
	{
		get { return situation; }
		set { situation = value; }
	}

	public string Remarque
	{
		get { return remarque; }
		set { remarque = value; }
	}

	public string Refobject
	{
		get { return refobject; }
		set { refobject = value; }
	}
}
