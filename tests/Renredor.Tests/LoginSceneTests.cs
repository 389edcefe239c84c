/*
 * Drives the login scene through the text commands passed to Run and checks the resulting objects,
 * the active scene and the client's player id. The tests expect the fixture's starting scene to
 * show Canvas/Menu. Tests that need an existing account first call CreateAccount and then reload
 * Scenes.Login through SceneManagerLoad, so the rest of the test starts again from the menu.
 * Replies from the server arrive some frames later, so those checks go through WaitUntil or
 * WaitForScene rather than asserting at once.
 */
using System.Linq;
using Renredor.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Renredor.Tests
{
    public class LoginSceneTests : HostFixture
    {
        /// <summary>
        /// Path prefix of the create-account panel, shared by the tests that fill its fields.
        /// </summary>
        private const string Account = "Canvas/Login/CreateAccount";

        [Fact]
        public void StartMenuOpensPanelsAndStartsTheMap()
        {
            // The Login panel is absent until its menu button is clicked, and opening About
            // removes it again, so only one of the two panels exists at a time.
            Assert.Null(Find("Canvas/Login"));
            Run("click Canvas/Menu/Login - Button");
            Assert.NotNull(Find("Canvas/Login"));
            Assert.Null(Find("Canvas/About"));

            Run("click Canvas/Menu/About - Button");
            Assert.NotNull(Find("Canvas/About"));
            Assert.Null(Find("Canvas/Login"));
            // The "show" command returns a text listing the current objects, so this checks that
            // the About panel's text is present.
            Assert.Contains("Canvas/About/Text", Run("show"));

            Run("click Canvas/Menu/Start game - Button");
            Assert.Equal(Scenes.Main, ActiveScene);
        }

        [Fact]
        public void ExitEndsTheHost()
        {
            Run("click Canvas/Menu/Exit - Button");
            Assert.False(Host.Running);
        }

        [Fact]
        public void LogInWithTheRightPasswordOpensTheCharacterScreen()
        {
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            // The id is read before the reload so the later login can be shown to land on the same
            // account.
            string accountId = NetworkClient.Instance.LocalPlayerId;
            SceneManagerLoad(Scenes.Login);

            Run("click Canvas/Menu/Login - Button");
            Run("type Canvas/Login/SignIn/Username Ana Luz");
            Run("type Canvas/Login/SignIn/Password wrongpass");
            Run("click Canvas/Login/SignIn/Login - Button");
            // The error only appears after a round trip to the server, so the test polls for it
            // instead of asserting straight after the click.
            WaitUntil(() => Find("Canvas/Login/SignIn/Error") != null, what: "the error text");
            Assert.Equal(Scenes.Login, ActiveScene);
            Assert.False(string.IsNullOrEmpty(Text("Canvas/Login/SignIn/Error")));

            // "type" replaces the field's text, so the wrong password is overwritten rather than
            // extended.
            Run("type Canvas/Login/SignIn/Password secret123");
            Run("click Canvas/Login/SignIn/Login - Button");
            WaitForScene(Scenes.Characters);
            Assert.Equal(accountId, NetworkClient.Instance.LocalPlayerId);
        }

        [Fact]
        public void CreateAccountCleansFieldsEnablesTheButtonAndOpensTheCharacterScreen()
        {
            Run("click Canvas/Menu/Login - Button");
            // One frame is stepped before the panel's child objects are looked up.
            Host.Step();
            Assert.NotNull(Find($"{Account}/Password/PasswordEye"));
            Assert.False(Interactable($"{Account}/Create - Button"));

            // The name is cleaned as it is typed: "jOHN   dOE" becomes "John Doe", with the runs
            // of spaces collapsed and each word capitalised.
            Run($"type {Account}/Name   jOHN   dOE");
            Assert.Equal("John Doe", Text($"{Account}/Name"));
            Run($"type {Account}/Email jo hn!@example.com");
            Assert.Equal("john@example.com", Text($"{Account}/Email"));
            // In the password only the "!" is dropped and the inner space stays, leaving eight
            // characters, "abc12 34". The show output then contains "8/8" and the create button
            // becomes clickable.
            Run($"type {Account}/Password abc!12 34");
            Assert.Equal("abc12 34", Text($"{Account}/Password"));
            Assert.Contains("8/8", Run("show"));
            Assert.True(Interactable($"{Account}/Create - Button"));

            // Three characters disable the button again, and eight letters enable it before the
            // click.
            Run($"type {Account}/Password abc");
            Assert.False(Interactable($"{Account}/Create - Button"));
            Run($"type {Account}/Password abcdefgh");

            Run("click Canvas/Login/CreateAccount/Create - Button");
            WaitForScene(Scenes.Characters);
            Assert.False(string.IsNullOrEmpty(NetworkClient.Instance.LocalPlayerId));
        }

        [Fact]
        public void TabAndShiftTabMoveBetweenTheAccountFields()
        {
            Run("click Canvas/Menu/Login - Button");
            Run($"click {Account}/Name");
            Host.Press(KeyCode.Tab);
            Assert.Equal("Email", EventSystem.current.currentSelectedGameObject.name);
            Host.Press(KeyCode.Tab);
            Assert.Equal("Password", EventSystem.current.currentSelectedGameObject.name);
            Host.Press(KeyCode.Tab, KeyCode.LeftShift);
            Assert.Equal("Email", EventSystem.current.currentSelectedGameObject.name);
            Run($"click {Account}/Password");
            Host.Press(KeyCode.Tab);
            Assert.Equal("Name", EventSystem.current.currentSelectedGameObject.name);
        }

        [Fact]
        public void ATakenNameShowsTheServersMessage()
        {
            // The first account takes the name, so the second request repeats it with a different
            // email.
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            SceneManagerLoad(Scenes.Login);

            Run("click Canvas/Menu/Login - Button");
            Run($"type {Account}/Name Ana Luz");
            Run($"type {Account}/Email other@example.com");
            Run($"type {Account}/Password secret123");
            Run($"click {Account}/Create - Button");
            WaitUntil(() => Find($"{Account}/Error") != null, what: "the error text");
            Assert.Equal(Scenes.Login, ActiveScene);
            // The server's message names the taken name, and the scene stays on Login.
            Assert.Contains("Ana Luz", Text($"{Account}/Error"));
        }

        [Fact]
        public void WithNoServerTheConnectionErrorShowsAfterTenSeconds()
        {
            // With the server stopped, the create request never gets a reply.
            Server.Stop();
            Run("click Canvas/Menu/Login - Button");
            Run($"type {Account}/Name Ana Luz");
            Run($"type {Account}/Email ana@example.com");
            Run($"type {Account}/Password secret123");
            Run($"click {Account}/Create - Button");
            // No error after 9.5 s, then an error after 10.5 s, so the client gives up somewhere
            // in that one-second window and makes the button clickable again.
            Host.Wait(9.5f);
            Assert.Null(Find($"{Account}/Error"));
            Host.Wait(1f);
            Assert.Contains("servidor", Text($"{Account}/Error"));
            Assert.True(Interactable($"{Account}/Create - Button"));
        }

        /// <summary>
        /// Unity's SceneManager.LoadScene finishes on a later frame, so the helper waits until the
        /// scene is active before returning.
        /// </summary>
        private void SceneManagerLoad(string scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            WaitForScene(scene);
        }
    }
}
