using System.Reflection;
using Renredor.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Renredor.Tests
{
    public class CharacterSceneTests : HostFixture
    {
        private const string Form = "Canvas/CreateCharacter";

        [Fact]
        public void TheListShowsTheAccountsCharactersByNameAndGender()
        {
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            CreateCharacter("Hero One", "Female");
            CreateCharacter("Hero Two", "Male");
            Assert.Equal("Female", Text("Canvas/Characters/Rows/Hero One/Gender"));
            Assert.Equal("Hero Two", Text("Canvas/Characters/Rows/Hero Two/Name"));
            Assert.Equal("Male", Text("Canvas/Characters/Rows/Hero Two/Gender"));
        }

        [Fact]
        public void CreationCleansTheNameAndRefusesATakenOne()
        {
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            CreateCharacter("Hero One", "Female");

            Run("click Canvas/Characters/Create - Button");
            // The typed name has doubled spaces, mixed case and a trailing mark. The field is
            // expected to show it as the existing character's name, so the later create must fail
            // as a taken name.
            Run($"type {Form}/Name  heRO  oNE!");
            Assert.Equal("Hero One", Text($"{Form}/Name"));
            // Create stays off until a gender is chosen, even with a valid name.
            Assert.False(Interactable($"{Form}/Create - Button"));
            Run($"click {Form}/Gender/Male");
            Assert.True(Interactable($"{Form}/Create - Button"));
            Run($"click {Form}/Create - Button");
            WaitUntil(() => Find($"{Form}/Error") != null, what: "the error text");
            Assert.Contains("Hero One", Text($"{Form}/Error"));

            Run($"click {Form}/Back - Button");
            WaitUntil(() => Find("Canvas/Characters/Rows/Hero One") != null, what: "the list again");
        }

        [Fact]
        public void CreationErrorsComeInTheCodesOrder()
        {
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            Run("click Canvas/Characters/Create - Button");
            Button create = Find($"{Form}/Create - Button").GetComponent<Button>();

            // Calling onClick.Invoke directly skips Button.Press and its IsInteractable check, so
            // each validation message can be read while the button is still off.
            create.onClick.Invoke();
            Assert.Equal("El nombre no puede estar vacío.", Text($"{Form}/Error"));
            // Two letters and sixteen letters fall one below and one above the allowed length.
            // "Abcde" passes the name checks and so reaches the gender check.
            Run($"type {Form}/Name ab");
            create.onClick.Invoke();
            Assert.Equal("El nombre debe tener entre 3 y 15 caracteres.", Text($"{Form}/Error"));
            Run($"type {Form}/Name abcdefghijklmnop");
            create.onClick.Invoke();
            Assert.Equal("El nombre debe tener entre 3 y 15 caracteres.", Text($"{Form}/Error"));
            Run($"type {Form}/Name Abcde");
            create.onClick.Invoke();
            Assert.Equal("Debe seleccionar un género.", Text($"{Form}/Error"));
        }

        [Fact]
        public void SelectingARowEntersTheMapBehindTheLoadingScreen()
        {
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            // The account's id is kept so the test can show that entering the map switches
            // LocalPlayerId to the chosen character's id.
            string accountId = NetworkClient.Instance.LocalPlayerId;
            CreateCharacter("Hero One", "Female");

            Run("click Canvas/Characters/Rows/Hero One");
            Assert.NotNull(Find("LoadingScreen"));
            Assert.Null(Find("Canvas/Characters"));
            WaitForScene(Scenes.Main);
            WaitUntil(() => Find("LoadingScreen") == null, what: "the loading screen to close");
            Assert.NotEqual(accountId, NetworkClient.Instance.LocalPlayerId);
            Assert.Equal(NetworkClient.Instance.LocalPlayerId, Find("Players/FemalePlayer(Clone)").GetComponent<PlayerId>().GetPlayerId());
        }

        [Fact]
        public void ACharacterOfAnotherAccountIsRefusedWithTheServersMessage()
        {
            EnterMap("Ana Luz", "Hero One");
            string foreignId = NetworkClient.Instance.LocalPlayerId;
            Run("click Canvas/Leave - Button");
            WaitForScene(Scenes.Login);
            CreateAccount("Bob Ray", "bob@example.com", "secret123");

            var selection = Find("Canvas/Characters").GetComponent<CharacterSelectionManager>();
            // SelectCharacter is non-public and is reached by reflection. The list only offers the
            // current account's own characters, so this is the only way to pass a character id
            // that belongs to another account.
            typeof(CharacterSelectionManager).GetMethod("SelectCharacter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(selection, new object[] { foreignId });
            Assert.Null(Find("Canvas/Characters"));
            WaitUntil(() => Find("Canvas/Characters/SelectionMessage - TMP") != null, what: "the refusal");
            Assert.Equal(Scenes.Characters, ActiveScene);
            Assert.Null(Find("LoadingScreen"));
        }

        [Fact]
        public void NoAnswerWithinFifteenSecondsBringsTheListBack()
        {
            CreateAccount("Ana Luz", "ana@example.com", "secret123");
            CreateCharacter("Hero One", "Female");
            Server.Stop();

            Run("click Canvas/Characters/Rows/Hero One");
            // The server is stopped, so no answer comes. At 14.5 s the list is still hidden, and
            // by 15.5 s it is back, which brackets the fifteen-second timeout.
            Host.Wait(14.5f);
            Assert.Null(Find("Canvas/Characters"));
            Host.Wait(1f);
            Assert.NotNull(Find("Canvas/Characters/Rows/Hero One"));
            Assert.Null(Find("LoadingScreen"));
        }
    }
}
