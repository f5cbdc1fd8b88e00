/*
 * Copies the player's profile fields into the profile window's text labels; the id has "JOU"
 * removed and a "#" added in front.
 */
using Bramevex.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI.Window
{
    public class UIWindowProfil : MonoBehaviour
    {
        public Text id, nom, prenom, pseudo, mail, telephone, naissance;

        public UIWindowProfil() { }

        internal void RefreshProfil(Joueur mySelf)
        {
            // Replace strips every "JOU", so "JOU42" shows as "#42".
            this.id.text = "#" + mySelf.id.Replace("JOU", string.Empty);
            this.nom.text = mySelf.nom;
            this.prenom.text = mySelf.prenom;
            this.pseudo.text = mySelf.pseudo;
            this.telephone.text = mySelf.telephone1;
            this.naissance.text = mySelf.dateNaissance;
            this.mail.text = mySelf.mail;
        }
    }
}
