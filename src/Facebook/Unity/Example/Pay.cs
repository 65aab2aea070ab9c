/*
 * Example menu screen with a product text field and a button that sends a Canvas pay request for
 * the entered product.
 */
using Facebook.Unity;
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;
        protected override void GetGui()
        {
            LabelAndTextField("Product: ", ref this.payProduct);
            if (Button("Call Pay"))
            {
                this.CallFBPay();
            }

            GUILayout.Space(10);
        }

        private void CallFBPay()
        {
            // Quantity is fixed at 1 and the optional arguments are left null; the outcome goes to
            // the inherited HandleResult callback.
            FB.Canvas.Pay(
                this.payProduct,
                "purchaseitem",
                1,
                null,
                null,
                null,
                null,
                null,
                this.HandleResult);
        }
    }
}
