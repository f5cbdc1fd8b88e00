/*
 * Holds one friend entry that names both players by id and pseudo. AmiId and AmiName pick the side
 * that is not the local player, by comparing idjoueur1 with DataStore.mySelf.id. DataStore keeps
 * arrays of these in Friends and Requests, and also as defie.
 */
using UnityEngine;

namespace Bramevex
{
	namespace Core
	{
        [System.Serializable]
        public class AmiVue
        {
            public string id;
            public string idjoueur1;
            public string pseudoj1;
            public string idjoueur2;
            public string pseudoj2;
            public string date_ajout;
            public string status;

            public string Id
            {
                get { return id; }
                set { id = value; }
            }

            public string Idjoueur1
            {
                get { return idjoueur1; }
                set { idjoueur1 = value; }
            }

            public string Pseudoj1
            {
                get { return pseudoj1; }
                set { pseudoj1 = value; }
            }

            public string Idjoueur2
            {
                get { return idjoueur2; }
                set { idjoueur2 = value; }
            }

            public string Pseudoj2
            {
                get { return pseudoj2; }
                set { pseudoj2 = value; }
            }

            public string Date_ajout
            {
                get { return date_ajout; }
                set { date_ajout = value; }
            }

            public string Status
            {
                get { return status; }
                set { status = value; }
            }

            /// <summary>
            /// Example: mySelf.id "7", idjoueur1 "7", idjoueur2 "9" gives "9". Any id that does not
            /// equal idjoueur1, even one that matches neither side, gives idjoueur1.
            /// DataStore.mySelf must be set, or reading this throws NullReferenceException.
            /// </summary>
            public string AmiId
            {
                get
                {
                    if (DataStore.mySelf.id == idjoueur1)
                        return idjoueur2;
                    else
                        return idjoueur1;
                }
            }
            /// <summary>
            /// Uses the same test as AmiId, so the name returned always belongs to the id AmiId
            /// returns.
            /// </summary>
            public string AmiName
            {
                get
                {
                    if (DataStore.mySelf.id == idjoueur1)
                        return pseudoj2;
                    else
                        return pseudoj1;
                }
            }
        }
    }
	 
}
