/*
 * Login and logout calls to the server. connection builds a LoginMobile query with the login and
 * password URL-escaped (null becomes empty) and hands it to a new BaseRoute. It then parses that
 * route's response into a Joueur. Failures are rethrown with a French prefix.
 */
using Bramevex.Core;
using System;
using UnityEngine;

namespace Bramevex
{
    class User
    {
        BaseRoute baseRoute;
        string query = " ";
        public Joueur utilisateur;

        public User()
        {
        }



        public Joueur connection(string mail, string mdp)
        {
            utilisateur = new Joueur();
            baseRoute = new BaseRoute();
            // Escaping keeps separators inside values, so "a&b" becomes "a%26b" and cannot split
            // the query.
            query = "LoginMobile?login=" + Uri.EscapeDataString(mail ?? "") + "&pwd=" + Uri.EscapeDataString(mdp ?? "");
            try
            {

                baseRoute.objectAction(query);

                // Parses whatever response holds when this line runs.
                utilisateur = JsonUtility.FromJson<Joueur>(baseRoute.response);

                return utilisateur;
                   
                    }
            catch (Exception ex)
            {
                throw new Exception("Erreur lors de la connection: " + ex.Message);

            }

        }

        /// <summary>
        /// Reuses the BaseRoute made by connection, so it must follow a connection call; otherwise
        /// baseRoute is null and the error is rethrown wrapped.
        /// </summary>
        public void deconnection()
        {
            query = "LogOutMobile";
            try
            {

                baseRoute.objectAction(query);
                  

            }
            catch (Exception ex)
            {
                throw new Exception("Erreur lors de la déconneciton:" + ex.Message);

            }

        }
    }
}
