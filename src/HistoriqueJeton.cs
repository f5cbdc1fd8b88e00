using UnityEngine;

/// <summary>
/// MonoBehaviour, so instances come from AddComponent on a GameObject, not from new. Its fields are
/// private and reached only through the properties.
/// </summary>
public class HistoriqueJeton : MonoBehaviour
{
	private string id;

	private string idjoueur;

	private string val;

	private string datemj;

	private Time heuremj;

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

	public string Val
	{
		get { return val; }
		set { val = value; }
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
}
