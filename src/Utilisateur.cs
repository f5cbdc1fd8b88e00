/*
 * Holds a user profile in twenty-one private fields behind twenty-two get/set properties. The
 * fields cover identity and contact data, and a second group, nomTable, nombreChamp, INDICE_PK,
 * nomProcedureSequence and longuerClePrimaire, stored as plain strings. Nothing here reads or uses
 * those strings. idville is an int here, while Joueur.idville is a string, and Mode here is a
 * string, not the Joueur.Mode enum. The class has no Serializable attribute and all its fields are
 * private, so only the properties expose the data.
 */
using UnityEngine;

public class Utilisateur
{
    private string id;
    private int idville;
    private string pseudo;
    private string nom;
    private string prenom;
    private string dateNaissance;
    private string photo;
    private string mail;
    private string mail2;
    private string cinImage;
    private string adresse;
    private string pwd;
    private string skype;
    private string facebook;
    private string gmail;
    /// <summary>
    /// These five fields are plain strings. This class sets or reads them only through their
    /// properties.
    /// </summary>
    private string nomTable;
    private string nombreChamp;
    private string INDICE_PK;
    private string nomProcedureSequence;
    private string longuerClePrimaire;
    private string mode;
    
    public string Id
	{
		get { return id; }
		set { id = value; }
	}
	
	public int Idville
	{
		get { return idville; }
		set { idville = value; }
	}
	
	public string Pseudo
    {
        get { return pseudo; }
        set { pseudo = value; }
    }

    /// <summary>
    /// Forwards to Nom1, so Nom and Nom1 read and write the same nom field. Setting either one
    /// changes both.
    /// </summary>
    public string Nom
    {
        get { return Nom1; }
        set { Nom1 = value; }
    }

    public string Nom1
    {
        get { return nom; }
        set { nom = value; }
    }

    public string Prenom
    {
        get { return prenom; }
        set { prenom = value; }
    }

    public string DateNaissance
    {
        get { return dateNaissance; }
        set { dateNaissance = value; }
    }

    public string Photo
    {
        get { return photo; }
        set { photo = value; }
    }

    public string Mail
    {
        get { return mail; }
        set { mail = value; }
    }

    public string Mail2
    {
        get { return mail2; }
        set { mail2 = value; }
    }

    public string CinImage
    {
        get { return cinImage; }
        set { cinImage = value; }
    }

    public string Adresse
    {
        get { return adresse; }
        set { adresse = value; }
    }

    public string Pwd
    {
        get { return pwd; }
        set { pwd = value; }
    }

    public string Skype
    {
        get { return skype; }
        set { skype = value; }
    }

    public string Facebook
    {
        get { return facebook; }
        set { facebook = value; }
    }

    public string Gmail
    {
        get { return gmail; }
        set { gmail = value; }
    }

    public string NomTable
    {
        get { return nomTable; }
        set { nomTable = value; }
    }

    public string NombreChamp
    {
        get { return nombreChamp; }
        set { nombreChamp = value; }
    }

    /// <summary>
    /// Exposes the field INDICE_PK under the name INDICE_PK1, since a property cannot share a name
    /// with a field of the same class.
    /// </summary>
    public string INDICE_PK1
    {
        get { return INDICE_PK; }
        set { INDICE_PK = value; }
    }

    public string NomProcedureSequence
    {
        get { return nomProcedureSequence; }
        set { nomProcedureSequence = value; }
    }

    public string LonguerClePrimaire
    {
        get { return longuerClePrimaire; }
        set { longuerClePrimaire = value; }
    }

    /// <summary>
    /// Holds any string. It is not tied to the Joueur.Mode enum values.
    /// </summary>
    public string Mode
    {
        get { return mode; }
        set { mode = value; }
    }
}
