/*
 * Serializable record of a link between two player ids, with the date and time it was added and a
 * status, all kept as strings.
 */
using UnityEngine;

[System.Serializable]
public class Amis
{
    public string idJoueur;
    public string idJoueur2;
    public string date_ajout;
    public string heure_ajout;
    public string status;

    /// <summary>
    /// Each property reads or writes its field directly, so setting a property and setting the
    /// field are the same thing.
    /// </summary>
    public string IdJoueur
    {
        get { return idJoueur;}
        set { idJoueur = value; }
    }
    public string IdJoueur2
    {
        get { return idJoueur2; }
        set { idJoueur2 = value; }
    }
    public string Status{
        get { return status; }
        set { status = value; }
    }

    public string Date_ajout
    {
        get { return date_ajout; }
        set { date_ajout = value; }
    }

    public string Heure_ajout
    {
        get { return heure_ajout; }
        set { heure_ajout = value; }
    }
}
