/*
 * Drives the login and registration panels. It restores and saves the remembered account in
 * PlayerPrefs, validates and posts the signup form, and logs a player in. Login posts the
 * credentials and stores the returned Joueur in DataStore. It then opens the WebSocket and, one
 * step after another, fetches the token price, checks the app version and shows any maintenance
 * notice before going back to the menu. Each network step is a coroutine started from a public
 * entry method such as LoginInit or SignupInit, and MainMenuManager.setInProgress is switched on
 * and off around the waits.
 */
namespace Bramevex.Management.Game
{
    using Bramevex.Core;
    using Bramevex.Management.Net;
    using Bramevex.Management.Net.Dispatcher;
    using Bramevex.UI;
    using Bramevex.Util;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using System;
    using System.Linq;
    using System.Globalization;

    public class LoginManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs keys for the remembered account. REMEMBER_ME holds 1 when the toggle is on
        /// and 0 when it is off.
        /// </summary>
        private const string REMEMBER_ME = "remember_me";
        private const string REMEMBER_ME_MDP = "remember_me_mdp";
        private const string REMEMBER_ME_LOGIN = "remember_me_login";

        [Header("Panels")]
        public GameObject panelRegistration;

        public GameObject panelLogin;

        [Header("Login")]
        public InputField loginEmail;
        public InputField loginMdp;
        public Toggle toggleRememberMe;

        [Header("Registration")]
        public InputField regNom;

        public InputField regPrenom;
        public InputField regPseudo;
        public InputField regEmail;
        public InputField regMdp;
        public InputField regMdp2;
        public InputField regTel1;
        public InputField regTel2;
        public InputField regAdresse;
        public InputField regPays;
        public InputField regIdVille;
        public ToggleGroup regSexe;
        public Toggle acceptCondition;
        public InputField regBirthDay;

        /// <summary>
        /// Background tints for input fields: gray is the neutral state, and pink marks a required
        /// field that was left empty.
        /// </summary>
        Color _gray = new Color(232 / 255f, 232 / 255f, 232 / 255f, 1);
        Color _pink = new Color(255 / 255f, 139 / 255f, 139 / 255f, 1);

        /// <summary>
        /// Hooks the birthday reformatting, then restores the remembered account, which may start
        /// an automatic login.
        /// </summary>
        private void Start()
        {
            regBirthDay.onEndEdit.AddListener(OnBirthDayEndEdit);
            LoadPlayerSettings();
        }

        /// <summary>
        /// Reads the toggle from PlayerPrefs, with 0 (off) when nothing is stored. Saved
        /// credentials are only loaded when the toggle is on.
        /// </summary>
        private void LoadPlayerSettings()
        {
            toggleRememberMe.isOn = PlayerPrefs.GetInt(REMEMBER_ME, 0) == 1;
            if (toggleRememberMe.isOn)
            {
                loginEmail.text = PlayerPrefs.GetString(REMEMBER_ME_LOGIN, string.Empty);
                loginMdp.text = PlayerPrefs.GetString(REMEMBER_ME_MDP, string.Empty);
                SettingManager.LoadSetting();
                // Automatic login needs both the remembered account and SettingManager.autoAuth.
                // LoginInit only starts the coroutine, so the line after it runs before any
                // request has been sent.
                if (SettingManager.autoAuth)
                    LoginInit();
            }
            // Writes back what was just read. When the toggle is off, this deletes any leftover
            // login and password keys.
            SavePlayerSettings();
        }

        /// <summary>
        /// Persists the toggle state, and while it is on, also persists the current login, password
        /// and the list of saved accounts.
        /// </summary>
        private void SavePlayerSettings()
        {
            PlayerPrefs.SetInt(REMEMBER_ME, toggleRememberMe.isOn ? 1 : 0);
            if (toggleRememberMe.isOn)
            {
                PlayerPrefs.SetString(REMEMBER_ME_LOGIN, loginEmail.text);
                PlayerPrefs.SetString(REMEMBER_ME_MDP, loginMdp.text);
                // The saved accounts: "mail;" once in "players", the password under the mail.
                string players = PlayerPrefs.GetString("players");
                // "players" is a list where each mail is followed by ";". The lookup adds ";"
                // before and after, so only whole entries match: with players "bob@x;", the mail
                // "ob@x" is not found in ";bob@x;", and it gets appended.
                if (!(";" + players).Contains(";" + loginEmail.text + ";"))
                    PlayerPrefs.SetString("players", players + loginEmail.text + ";");
                // The password is also stored under the mail itself as the key, and changePass
                // reads it from there.
                PlayerPrefs.SetString(loginEmail.text, loginMdp.text);
            }
            else
            {
                PlayerPrefs.DeleteKey(REMEMBER_ME_LOGIN);
                PlayerPrefs.DeleteKey(REMEMBER_ME_MDP);
            }
        }

        /// <summary>
        /// Fills in the stored password for the typed mail. It only does so while remember me is on
        /// and a key exists for that mail.
        /// </summary>
        public void changePass()
        {
            if (toggleRememberMe.isOn)
                if (PlayerPrefs.HasKey(loginEmail.text))
                {
                    loginMdp.text = PlayerPrefs.GetString(loginEmail.text);
                }
        }

        public void OnBirthDayEndEdit(string text)
        {
            DateTime day;
            // Accepts one- or two-digit day and month. For example, "5/3/1999" parses and is
            // rewritten by the next line as "5/03/1999".
            if (DateTime.TryParseExact(text, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
            {
                regBirthDay.text = string.Format(CultureInfo.InvariantCulture, "{0:d/MM/yyyy}", day);
            }
            else
            {
                // On a bad date, the field is cleared after the message, so an invalid date is
                // never left in the form.
                UIMessageBox.OnMessageBox("Formulaire invalide", "Veuillez entrer une date avec le format jour/mois/année.", UIMessageBox.MessageType.YES);
                regBirthDay.text = string.Empty;
            }
        }

        public void ToLogin()
        {
            panelLogin.SetActive(true);
            panelRegistration.SetActive(false);
        }

        /// <summary>
        /// Clears the form and the pink marks before showing the panel, so nothing from an earlier
        /// attempt is left over.
        /// </summary>
        public void ToRegistration()
        {
            ResetRegistrationForm();
            ResetValidation();
            panelLogin.SetActive(false);
            panelRegistration.SetActive(true);
        }

        private void ResetRegistrationForm()
        {
            regNom.text = string.Empty;
            regPrenom.text = string.Empty;
            regPseudo.text = string.Empty;
            regTel1.text = string.Empty;
            regTel2.text = string.Empty;
            regMdp.text = string.Empty;
            regMdp2.text = string.Empty;
            regEmail.text = string.Empty;
            // The default birthday is today minus 22 years, formatted with a two-digit day.
            DateTime d = DateTime.Today.AddYears(-22);
            regBirthDay.text = d.ToString("dd/M/yyyy", CultureInfo.InvariantCulture);
            acceptCondition.isOn = false;
        }

        public void SignupInit()
        {
            StartCoroutine(Signup());
        }

        private void ResetValidation()
        {
            regNom.GetComponent<Image>().color = _gray;
            regPrenom.GetComponent<Image>().color = _gray;
            regPseudo.GetComponent<Image>().color = _gray;
            regEmail.GetComponent<Image>().color = _gray;
            regMdp.GetComponent<Image>().color = _gray;
            regMdp2.GetComponent<Image>().color = _gray;
            regAdresse.GetComponent<Image>().color = _gray;
        }

        /// <summary>
        /// Returns 0 when the form is valid. Otherwise it returns 1 for an empty required field, 2
        /// when the passwords differ, 3 when the conditions are not accepted, and 4 when no phone
        /// is given. Signup maps each code to a message.
        /// </summary>
        private int ValidateForm()
        {
            string reg_tel_1 = regTel1.text;
            string reg_tel_2 = regTel2.text;

            // The phone check runs first. If both phones are blank, it returns 4 before any field
            // is tinted, so pink marks from an earlier run stay as they were.
            bool validate_tel = (reg_tel_1.Trim() != string.Empty || reg_tel_2.Trim() != string.Empty);
            if (validate_tel == false)
                return 4;

            regNom.GetComponent<Image>().color = (regNom.text.Trim() == string.Empty) ? _pink : _gray;
            regPrenom.GetComponent<Image>().color = (regPrenom.text.Trim() == string.Empty) ? _pink : _gray;
            regPseudo.GetComponent<Image>().color = (regPseudo.text.Trim() == string.Empty) ? _pink : _gray;
            regEmail.GetComponent<Image>().color = (regEmail.text.Trim() == string.Empty) ? _pink : _gray;
            regMdp.GetComponent<Image>().color = (regMdp.text.Trim() == string.Empty) ? _pink : _gray;
            regMdp2.GetComponent<Image>().color = (regMdp2.text.Trim() == string.Empty) ? _pink : _gray;
            regAdresse.GetComponent<Image>().color = (regAdresse.text.Trim() == string.Empty) ? _pink : _gray;

            if (string.IsNullOrEmpty(regNom.text.Trim()) || string.IsNullOrEmpty(regPrenom.text.Trim())
                || string.IsNullOrEmpty(regPseudo.text.Trim()) || string.IsNullOrEmpty(regEmail.text.Trim())
                || string.IsNullOrEmpty(regMdp.text.Trim()) || string.IsNullOrEmpty(regMdp2.text.Trim())
                || string.IsNullOrEmpty(regAdresse.text.Trim()))
                return 1;

            // The passwords are compared untrimmed, so "abc" and "abc " count as different.
            if (!regMdp.text.Equals(regMdp2.text))
            {
                // Only the confirmation field is marked pink for a mismatch.
                regMdp2.GetComponent<Image>().color = _pink;
                return 2;
            }

            if (!acceptCondition.isOn)
                return 3;

            return 0;
        }

        /// <summary>
        /// Signup payload. JsonUtility writes its public fields with their names as the JSON keys.
        /// </summary>
        internal class RegUser
        {
            public string nom, prenom, pseudo, mail, pwd, pwd2, dateNaissance, telephone1, telephone2,
                sexe, idville, adresse, pays;

            public RegUser(string nom, string prenom, string pseudo, string mail, string pwd, string pwd2,
                string dateNaissance, string telephone1, string telephone2, string sexe, string idville,
                string adresse, string pays)
            {
                this.nom = nom;
                this.prenom = prenom;
                this.pseudo = pseudo;
                this.mail = mail;
                this.pwd = pwd;
                this.pwd2 = pwd2;
                this.dateNaissance = dateNaissance;
                this.telephone1 = telephone1;
                this.telephone2 = telephone2;
                this.sexe = sexe;
                this.idville = idville;
                this.adresse = adresse;
                this.pays = pays;
            }
        }

        private IEnumerator Signup()
        {
            // Stops at the first failing check and shows its message. No request is sent unless
            // the code is 0.
            int formError = ValidateForm();
            if (formError == 1)
            {
                UIMessageBox.OnMessageBox("Erreur", "Veuillez remplir les champs vides (en rose).", UIMessageBox.MessageType.YES);
                yield break;
            }

            if (formError == 2)
            {
                UIMessageBox.OnMessageBox("Erreur", "La vérification du mot de passe n'est pas valide.", UIMessageBox.MessageType.YES);
                yield break;
            }

            if (formError == 3)
            {
                UIMessageBox.OnMessageBox("Erreur", "Veuillez accepter les conditions et politique d'utilisation pour pouvoir continuer.", UIMessageBox.MessageType.YES);
                yield break;
            }

            if (formError == 4)
            {
                UIMessageBox.OnMessageBox("Erreur", "Vous devez au moins ajouter un numéro de téléphone.", UIMessageBox.MessageType.YES);
                yield break;
            }

            MainMenuManager.setInProgress(true);

            string nom = regNom.text;
            string prenom = regPrenom.text;
            string pseudo = regPseudo.text;
            string email = regEmail.text;
            string mdp = regMdp.text;
            string mdp2 = regMdp2.text;
            string naissance = regBirthDay.text;
            string telephone1 = regTel1.text;
            string telephone2 = regTel2.text;
            // Sends the GameObject name of the first active toggle in the group. First() throws if
            // no toggle in the group is on.
            string sexe = regSexe.ActiveToggles().First().name;
            string adresse = regAdresse.text;
            string pays = regPays.text;
            // idville is sent empty, and pays is sent as the fixed code shown here.
            var reg_user = new RegUser(nom, prenom, pseudo, email, mdp, mdp2, naissance, telephone1, telephone2, sexe, string.Empty, adresse, "130");
            WebUtil webUtil = new WebUtil(this, "InscriptionMobile", JsonUtility.ToJson(reg_user), false);
            yield return webUtil.coroutine;

            MainMenuManager.setInProgress(false);
            // The server answers the text "true" on success. Any other text, after trimming, is
            // shown as the error message.
            if (webUtil.result?.Trim() == "true")
            {
                UIMessageBox.OnMessageBox("Inscription validée", "Votre inscription a bien été approuvée, il ne reste plus qu'à se connecter.", UIMessageBox.MessageType.YES);
                ToLogin();
            }
            else
            {
                UIMessageBox.OnMessageBox("Erreur", webUtil.result?.Trim(), UIMessageBox.MessageType.YES);
            }
        }

        /// <summary>
        /// Compares the trimmed server version with Application.version. This is only done when the
        /// request had no error. On a mismatch, confirming the message closes the application.
        /// </summary>
        protected IEnumerator checkVersion()
        {
            WWW www = new WWW(Conf.route + "Configuration?action=apk_version");
            yield return www;
            print($"APP_V: {Application.version}, WEB_V: {www.text}");
            if (string.IsNullOrEmpty(www.error) && www.text.Trim() != Application.version)
            {
                Debug.Log($"-{www.text}-{Application.version}-");
                UIMessageBox.OnMessageBox("Mise à jour requise", $"La version de votre application est obsolète ({Application.version}), la version {www.text} est requise. Veuillez mettre à jour Bramevex Games puis relancez l'application.", UIMessageBox.MessageType.YES, () =>
                {
                    Application.Quit();
                });
            }
            yield return null;
        }

        protected IEnumerator _checkMaintenance()
        {
            // Any non-blank answer is shown as an information message. A blank answer means there
            // is nothing to show.
            WWW www = new WWW(Conf.route + "Configuration?action=maitenance");
            yield return www;
            if (www.text.Trim() != string.Empty)
            {
                UIMessageBox.OnMessageBox("Information", www.text, UIMessageBox.MessageType.YES, delegate
                {
                });
            }
            yield return null;
        }

        /// <summary>
        /// Reads the price as an invariant-culture number into Conf.IAPP. For example, "2.5" gives
        /// 2.5. If the answer cannot be parsed, the user is told to check the network, and the
        /// application closes after confirming.
        /// </summary>
        protected IEnumerator getJetonAriary()
        {
            WebUtil web = new WebUtil(this, "Jeton?action=prix", true);
            yield return web.coroutine;
            double ar = 0;
            if (!double.TryParse(web.result.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out ar))
            {
                UIMessageBox.OnMessageBox("Erreur de réseau", "Veuillez vérifier votre connexion puis redémarrer l'application.", UIMessageBox.MessageType.YES, delegate
                {
                    Application.Quit();
                });
            }
            else
                Conf.IAPP = ar;
        }

        private void LateUpdate()
        {
        }

        /// <summary>
        /// Tab moves focus from the mail field to the password field, and keypad Enter in the
        /// password field starts a login.
        /// </summary>
        private void ListenKey()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (loginEmail.isFocused)
                    loginMdp.Select();
            }
            if (loginMdp.isFocused && Input.GetKeyDown(KeyCode.KeypadEnter))
                LoginInit();
        }

        public void LoginInit()
        {
            StartCoroutine(Login());
        }

        public void DisconnectQuit()
        {
            UIMessageBox.OnMessageBox("SE DECONNECTER?", "Si vous vous deconnectez, l'application sera fermée. Voulez-vous vraiment quitter puis redemarrez Bramevex Games?", UIMessageBox.MessageType.YES_NO, DisconnectUser);
        }

        public void DisconnectUser()
        {
            StartCoroutine(Deconnection());
        }

        /// <summary>
        /// Both fields are trimmed before use. If either one is empty, the busy state is cleared
        /// and a message is shown before any request is made.
        /// </summary>
        private IEnumerator Login()
        {
            string mail = loginEmail.text.Trim();
            string mdp = loginMdp.text.Trim();
            if (string.IsNullOrEmpty(mail) | string.IsNullOrEmpty(mdp))
            {
                MainMenuManager.setInProgress(false);
                UIMessageBox.OnMessageBox("Champ invalide", "Veuillez bien completer les champs puis réessayer ultérieurement.", UIMessageBox.MessageType.YES);
                yield break;
            }

            MainMenuManager.setInProgress(true);
            // Builds a single-quoted JSON object by hand. Both values go through EscapeJsonString
            // so that quotes in them cannot end the string early.
            string data = $"{{'login':'{EscapeJsonString(mail)}', 'pwd':'{EscapeJsonString(mdp)}'}}";
            WebUtil webUtil = new WebUtil(this, "LoginMobile", data, false);
            // error starts at -1, and any failure raises it to 0. The success steps below run only
            // when it is still -1.
            int error = -1;
            yield return webUtil.coroutine;

            try
            {
                // A missing result or a body that is not valid JSON throws here and is reported as
                // invalid credentials.
                Joueur user = JsonUtility.FromJson<Joueur>(webUtil.result.ToString());
                // The server reply counts as a login only if its mail matches the trimmed mail
                // that was sent. Otherwise the session cookie is dropped.
                if (user.mail != mail)
                {
                    error++;
                    Conf.cookie = null;
                    MainMenuManager.setInProgress(false);
                    UIMessageBox.OnMessageBox("Erreur connexion", "Veuillez réessayer ultérieurement!", UIMessageBox.MessageType.YES);
                }
                else
                {
                    DataStore.mySelf = user;
                    DataStore.mySelf.mode = Joueur.Mode.PLAYER;
                    // The socket manager is set up with the device identifier before Connect is
                    // called below.
                    WSManager.Instance.Init(DataStore.UniqueIdentifier);
                }
            }
            catch (Exception ex)
            {
                error++;
                Logger.LogError($"Error login: {ex.Message}");
                UIMessageBox.OnMessageBox("Erreur connexion", "Veuillez entrer une <i>addresse mail</i> ou <i>mot de passe</i> valide puis réessayer ultérieurement!", UIMessageBox.MessageType.YES);
                MainMenuManager.setInProgress(false);
            }
            // All the steps below need a successful login. The account is saved only now, so
            // failed credentials are never remembered.
            if (error <= -1)
            {
                SavePlayerSettings();
                // The socket must finish connecting before the listening coroutine starts and
                // before the connected and coin events are dispatched.
                yield return WSManager.Instance.Connect();
                WSManager.Instance.StartCoroutine(WSManager.Instance.ListenWebSocket());
                Dispatcher.Instance.DispatchData("server.connected");
                Dispatcher.Instance.DispatchData("setting.coin");
                // Price, version and maintenance are awaited one after another. The menu is left
                // only after all three have finished.
                yield return getJetonAriary();
                yield return checkVersion();
                yield return _checkMaintenance();
                MainMenuManager.Instance.Back();
                BackgroundNotificationManager.Instance.Initialize();
                getCommission();
            }
            // Runs on both the success and failure paths, so the busy state always ends here.
            MainMenuManager.setInProgress(false);
        }

        private static string EscapeJsonString(string value)
        {
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '\'' || c == '"')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any non-null answer counts as a successful logout. Local data is then cleared, the
        /// socket is closed and the application exits.
        /// </summary>
        private IEnumerator Deconnection()
        {
            WebUtil webUtil = new WebUtil(this, "LogOutMobile", false);
            yield return webUtil.coroutine;
            if (webUtil.result != null)
            {
                print("ALL_PLATEFORM_DECONNEXION_IS_OK");
                DataStore.clearData();
                WSManager.Instance.Disconnect();
                Application.Quit();
            }
            else
                Logger.LogError("Can't log out because no result from request");
        }

        /// <summary>
        /// Logs in over the socket instead of HTTP. It sets up the socket with a fixed player id
        /// and sends "server.login" with the message "mail;password".
        /// </summary>
        public void LoginSocket()
        {
            Debug.LogWarning("LOGIN SOCKET");
            DataStore.mySelf = new Joueur();
            DataStore.mySelf.id = "JOU000000";
            WSManager.Instance.Init(DataStore.mySelf.id);
            WSObject data = new WSObject();
            data.type = "server.login";
            data.message = loginEmail.text + ";" + loginMdp.text;
            WSManager.Instance.sendData(data);
            Debug.LogWarning("END LOGIN SOCKET");
        }

        /// <summary>
        /// Sends a "lobby.IAPP" request with no message over the socket.
        /// </summary>
        protected void getCommission()
        {
            WSObject data = new WSObject();
            data.type = "lobby.IAPP";
            WSManager.Instance.sendData(data);
        }
    }
}
