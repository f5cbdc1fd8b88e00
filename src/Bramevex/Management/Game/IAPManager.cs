/*
 * Lets the player pick a token quantity with +/- buttons and shows its price in Ariary, computed
 * as quantity times Conf.IAPP. Buy and sell requests are sent through WebUtil with the entered
 * password. The server reply is parsed as a key/value array whose first value chooses between an
 * error and a success message in the error panel.
 */
using Bramevex.Management.Net;
using Bramevex.UI;
using Bramevex.Util;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Management.Game
{
    public class IAPManager : MonoBehaviour
    {
        public Button btnIncreaseCoin, btnDecreaseCoin;
        public Button btnIncreaseAr, btnDecreaseAr;
        public Button btnPurchase, btnSell;
        /// <summary>
        /// Token quantity, which setPositivAmount keeps at 1 or more after every decrease.
        /// </summary>
        private double myAmount = 1;
        public InputField textPassword;

        //error
        public GameObject error;
        public Text errorMessage;

        //Text
        public Text labelCoin, labelAr;
        private void Start()
        {
            Reset();
            //bind
            btnIncreaseCoin.onClick.AddListener(onIncreaseCoin);
            btnIncreaseAr.onClick.AddListener(onIncreaseAr);
            btnDecreaseCoin.onClick.AddListener(onDecreaseCoin);
            btnDecreaseAr.onClick.AddListener(onDecreaseAr);
            btnPurchase.onClick.AddListener(onBuy);
            btnSell.onClick.AddListener(onSell);
        }
        void updateUIElements()
        {
            labelCoin.text = myAmount + string.Empty;
            labelAr.text = getAr() + " Ar";
        }
        void onIncreaseCoin()
        {
            myAmount += 1;
            updateUIElements();
        }
        void onDecreaseCoin()
        {
            myAmount -= 1;
            setPositivAmount();
            updateUIElements();
        }
        void onIncreaseAr()
        {
            // The Ar buttons step the token count by 2.5, so the quantity can become fractional.
            myAmount += 2.5;
            updateUIElements();
        }
        void onDecreaseAr()
        {
            // Example: from 3.5 one press gives 1; from 1 a press gives -1.5, which
            // setPositivAmount raises back to 1.
            myAmount -= 2.5;
            setPositivAmount();
            updateUIElements();
        }
        void onBuy()
        {
            StartCoroutine(IEBuyCoin());
        }
        void onSell()
        {
            StartCoroutine(IESellCoin());
        }

        double getAr()
        {
            return myAmount * Conf.IAPP;
        }

        void setPositivAmount()
        {
            if (myAmount < 1)
            {
                myAmount = 1;
            }
        }
        public void Reset()
        {
            myAmount = 1;
            labelCoin.text = myAmount + string.Empty;
            labelAr.text = getAr() + " Ar";
        }
        IEnumerator IEBuyCoin()
        {
            error.SetActive(false);
            // Amount and quantity are sent as they stand when the button is pressed, and the
            // password is URI-escaped.
            WebUtil w = new WebUtil(this, "Jeton?action=acheter&devise=" + KDevise.DEVISE_ARIARY + "&montant=" + getAr() + "&qtejeton=" + myAmount + "&pwd=" + System.Uri.EscapeDataString(textPassword.text), true);
            yield return w.coroutine;
            print(w.result.ToString());
            showMessage(w.result.ToString());
        }
        IEnumerator IESellCoin()
        {
            error.SetActive(false);
            WebUtil w = new WebUtil(this, "Jeton?action=vendre&devise=" + KDevise.DEVISE_ARIARY + "&montant=" + getAr() + "&qtejeton=" + myAmount + "&pwd=" + System.Uri.EscapeDataString(textPassword.text), true);
            yield return w.coroutine;
            print(w.result.ToString());
            showMessage(w.result.ToString());
        }
        void showMessage(string retour)
        {
            // Expects a first entry whose value is "error" (the second entry then carries the
            // message) or "success". Any other first value leaves the panel hidden.
            WSMessage[] messages = JsonHelper.ToArray<WSMessage>(retour);
            if (messages[0].value == "error")
            {
                errorMessage.text = messages[1].value;
                errorMessage.color = Color.red;
                error.SetActive(true);
            }

            if (messages[0].value == "success")
            {
                errorMessage.text = "Votre demande a été envoyé.";
                errorMessage.color = Color.green;
                error.SetActive(true);
            }
        }
        internal void redirectBuyCoin()
        {
            Application.OpenURL("https://www.bramevex.example/home.jsp?but=jeton/achatjeton");
        }

    }
}
