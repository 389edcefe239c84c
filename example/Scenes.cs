/*
 * Registers builders for the login, character and map scenes under fixed names with EngineHost,
 * and builds the login scene's objects in code. Register keeps the server address in static
 * fields, and BuildCommon, which each builder calls first, hands it to the NetworkClient it
 * creates together with an EventSystem. Builders add components, pass each one's field name as a
 * string to Ui.Set with the object to wire in, and attach button handlers that call the
 * components' methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Renredor.Example
{
    /// <summary>
    /// The three scenes' objects, built as their scene files would lay them out.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The names under which Register files each builder; Host loads Login first.
        /// </summary>
        public const string Login = "00_Login";
        public const string Characters = "01_Characters";
        public const string Main = "01_Main";

        /// <summary>
        /// Set by Register and read later by BuildCommon each time a scene is built.
        /// </summary>
        private static string _serverHost;
        private static int _serverPort;

        public static void Register(string serverHost, int serverPort)
        {
            _serverHost = serverHost;
            _serverPort = serverPort;
            EngineHost.RegisterScene(Login, BuildLogin);
            EngineHost.RegisterScene(Characters, BuildCharacters);
            EngineHost.RegisterScene(Main, BuildMain);
        }

        private static void BuildCommon()
        {
            // Each scene gets its own EventSystem, which Host.Show reads to mark the selected
            // object.
            new GameObject("EventSystem", typeof(EventSystem));
            var client = new GameObject("NetworkClient").AddComponent<NetworkClient>();
            Ui.Set(client, "host", _serverHost);
            Ui.Set(client, "port", _serverPort);
        }

        private static Transform Canvas()
        {
            // Named "Canvas", which is the first segment of UI paths such as
            // "Canvas/Login/SignIn/Username".
            return new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).transform;
        }

        private static void BuildLogin()
        {
            BuildCommon();
            Transform canvas = Canvas();
            // The menu buttons below call StartGame's methods, while StartUIManager is handed the
            // panels and the error text.
            var startGame = canvas.gameObject.AddComponent<StartGame>();
            var startUI = canvas.gameObject.AddComponent<StartUIManager>();

            Transform menu = Ui.Panel(canvas, "Menu").transform;
            Ui.Button(menu, "Login - Button", "Login", startGame.ShowLoginPanelAndCloseOthers);
            Ui.Button(menu, "About - Button", "About", startGame.ShowAboutPanel);
            Ui.Button(menu, "Start game - Button", "Start game", startGame.StartGameButton);
            Ui.Button(menu, "Exit - Button", "Exit", startGame.ExitGameButton);

            // About and Login are created with false, and Login holds both the SignIn and the
            // CreateAccount panels.
            GameObject about = Ui.Panel(canvas, "About", false);
            Ui.Text(about.transform, "Text", "Renredor: an online role-playing game.");

            GameObject login = Ui.Panel(canvas, "Login", false);
            Transform signIn = Ui.Panel(login.transform, "SignIn").transform;
            var loginManager = signIn.gameObject.AddComponent<LoginManager>();
            Ui.Set(loginManager, "usernameInputField", Ui.Input(signIn, "Username"));
            Ui.Set(loginManager, "passwordInputField", Ui.Input(signIn, "Password"));
            // This button gets no handler here; it is passed to LoginManager, unlike the menu
            // buttons.
            Ui.Set(loginManager, "loginButton", Ui.Button(signIn, "Login - Button", "Log in"));
            // The sign-in error text goes to StartUIManager below, not to LoginManager.
            TextMeshProUGUI loginError = Ui.Text(signIn, "Error", "", false);

            Ui.Set(startUI, "panelLogin", login);
            Ui.Set(startUI, "panelAbout", about);
            Ui.Set(startUI, "errorText", loginError);

            Transform account = Ui.Panel(login.transform, "CreateAccount").transform;
            TMP_InputField name = Ui.Input(account, "Name");
            TMP_InputField email = Ui.Input(account, "Email");
            TMP_InputField password = Ui.Input(account, "Password");
            Button create = Ui.Button(account, "Create - Button", "Create account");
            var accountManager = account.gameObject.AddComponent<AccountCreationManager>();
            Ui.Set(accountManager, "nameInputField", name);
            Ui.Set(accountManager, "emailInputField", email);
            Ui.Set(accountManager, "passwordInputField", password);
            Ui.Set(accountManager, "createButton", create);
            // includeInactive is true, so the button's label is found even while it is inactive.
            Ui.Set(accountManager, "_createButtonText", create.GetComponentInChildren<TextMeshProUGUI>(true));
            Ui.Set(accountManager, "_loadingUI", Ui.Text(account, "Loading", "Creating account...", false).gameObject);
            Ui.Set(accountManager, "errorMessage", Ui.Text(account, "Error", "", false));
            var tab = account.gameObject.AddComponent<TabInputField>();
            // The fields are added in visiting order: name, email, then password.
            tab.inputFields.AddRange(new[] { name, email, password });
            foreach (TMP_InputField field in tab.inputFields)
            {
                // Each foreach iteration has its own field variable, so every listener reports its
                // own field to SetSelectedInput.
                field.onSelect.AddListener(_ => tab.SetSelectedInput(field));
            }
        }
    }
}
