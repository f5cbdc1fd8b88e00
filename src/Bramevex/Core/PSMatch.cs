/*
 * Serializable record of one sports match, with per-team name, flag, score, but text and id
 * fields, plus place, date, hour, remark and status. All members are public fields that Unity's
 * serializer can fill.
 */
namespace Bramevex.Core
{
    [System.Serializable]
    public class PSMatch
    {
        
        public string id;
        public string tournoi;
        public string typematch;
        public string equipe1;
        public string drapeau1;
        public int score1;
        public string but1;
        public string equipe2;
        public string drapeau2;
        public int score2;
        public string but2;
        public string lieu;
        public string datematchsport;
        public string heurematchsport;
        public string remarque;
        public string idequipe1;
        public string idequipe2;
        public string statut;
     }
}
