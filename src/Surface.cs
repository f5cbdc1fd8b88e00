/*
 * Board size entry; DataStore.Surfaces holds an array of these.
 */
using UnityEngine;

public class Surface
{

    public string id;
    public string taille;
}
