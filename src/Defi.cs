/*
 * Challenge record with fourteen public fields, each mirrored by a get/set property. It holds the
 * challenger and target ids, the game id, the date and time, the linked match id, a message,
 * minimum and maximum stakes, details, status and a photo. The setters store values as given, so
 * nothing here ties misemin to misemax or checks the ids. Serializable lets Unity serializers fill
 * the public fields directly.
 */
using UnityEngine;

[System.Serializable]
public class Defi
{
	public string id;
	public string idjoueur;
	public string idjeu;
	public string joueurcible;
	public string idjoueurcible;
	public string daty;
	public Time heure;
	public string idmatch;
	public string message;
	public double misemin;
	public double misemax;
	public string details;
	public string statut;
	public string photo;

	public string Id{
		get { return id;}
		set { id = value; }
	}
	public string Idjoueur{
		get { return idjoueur;}
		set { idjoueur = value; }
	}
	public string Idjeu{
		get { return idjeu;}
		set { idjeu = value; }
	}
	public string Joueurcible{
		get { return joueurcible;}
		set { joueurcible = value; }
	}
	public string Idjoueurcible{
		get { return idjoueurcible;}
		set { idjoueurcible = value; }
	}
	public string Daty{
		get { return daty;}
		set { daty = value; }
	}
	public Time Heure{
		get { return heure;}
		set { heure = value; }
	}
	public string Idmatch{
		get { return idmatch;}
		set { idmatch = value; }
	}
	public string Message{
		get { return message;}
		set { message = value; }
	}
	/// <summary>
	/// Stakes are doubles. The properties pass them through unchanged.
	/// </summary>
	public double Misemin{
		get { return misemin;}
		set { misemin = value; }
	}
	public double Misemax{
		get { return misemax;}
		set { misemax = value; }
	}
	public string Details{
		get { return details;}
		set { details = value; }
	}
	public string Statut{
		get { return statut;}
		set { statut = value; }
	}
	public string Photo{
		get { return photo;}
		set { photo = value; }
	}

}
