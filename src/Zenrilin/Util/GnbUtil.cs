/*
 * Loads the login scene when SessionUtil finds no current player, and otherwise does nothing.
 */
using Zenrilin.Model;
using UnityEngine;

namespace Zenrilin.Util {
    public class GnbUtil {
        public GnbUtil () { }

        public static void init (GameObject gnb, string backgroundImageName) {
            Player player = SessionUtil.FindPlayer ();
            if (player == null)
                Application.LoadLevel ("login");
        }
    }
}
