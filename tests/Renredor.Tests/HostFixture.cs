using System;
using System.Collections.Generic;
using Renredor.Example;
using Renredor.GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renredor.Tests
{
    /// <summary>
    /// One server stand-in on a free loopback port and one host driving the example's scenes,
    /// as a user would.
    /// </summary>
    public abstract class HostFixture : IDisposable
    {
        protected readonly Server Server = new Server();
        protected readonly Host Host;
        protected readonly List<string> Logs = new List<string>();

        protected HostFixture()
        {
            Debug.Logged += OnLogged;
            Server.Start("127.0.0.1", 0);
            Host = new Host("127.0.0.1", Server.Port, frameMilliseconds: 1);
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            Server.Stop();
            Debug.Logged -= OnLogged;
        }

        private void OnLogged(LogType type, string message)
        {
            lock (Logs)
            {
                Logs.Add($"{type}: {message}");
            }
        }

        protected string Run(string command)
        {
            return Host.Execute(command);
        }

        /// <summary>
        /// Runs frames until the condition holds; fails once both the given game seconds and five
        /// real seconds have passed, so a loaded machine's slow server doesn't fail a test.
        /// </summary>
        protected void WaitUntil(Func<bool> condition, float seconds = 10f, string what = "condition")
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (float waited = 0f; waited < seconds || clock.Elapsed.TotalSeconds < 5; waited += Host.FrameTime)
            {
                if (condition())
                {
                    return;
                }
                Host.Step();
            }
            Assert.Fail($"timed out waiting for {what}");
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        protected GameObject Find(string path) => Host.Find(path);

        protected string Text(string path)
        {
            GameObject go = Find(path);
            Assert.True(go != null, $"no active object at {path}");
            var input = go.GetComponent<TMP_InputField>();
            return input != null ? input.text : go.GetComponent<TMP_Text>().text;
        }

        protected bool Interactable(string path) => Find(path).GetComponent<Selectable>().interactable;

        protected void WaitForScene(string scene) => WaitUntil(() => ActiveScene == scene, 10f, "scene " + scene);

        /// <summary>
        /// Creates an account through the form of 00_Login and waits for the character screen.
        /// </summary>
        protected void CreateAccount(string name, string email, string password)
        {
            Run("click Canvas/Menu/Login - Button");
            Run($"type Canvas/Login/CreateAccount/Name {name}");
            Run($"type Canvas/Login/CreateAccount/Email {email}");
            Run($"type Canvas/Login/CreateAccount/Password {password}");
            Run("click Canvas/Login/CreateAccount/Create - Button");
            WaitForScene(Scenes.Characters);
        }

        /// <summary>
        /// Creates a character through the form of 01_Characters and waits for its row.
        /// </summary>
        protected void CreateCharacter(string name, string gender)
        {
            Run("click Canvas/Characters/Create - Button");
            Run($"type Canvas/CreateCharacter/Name {name}");
            Run($"click Canvas/CreateCharacter/Gender/{gender}");
            Run("click Canvas/CreateCharacter/Create - Button");
            WaitUntil(() => Find($"Canvas/Characters/Rows/{name}") != null, what: "the row of " + name);
        }

        /// <summary>
        /// From a new account to the map with one new character.
        /// </summary>
        protected void EnterMap(string account, string character, string gender = "Male")
        {
            CreateAccount(account, account.Replace(" ", "") + "@example.com", "secret123");
            CreateCharacter(character, gender);
            Run($"click Canvas/Characters/Rows/{character}");
            WaitUntil(() => Find("Players/" + gender + "Player(Clone)") != null && Find("LoadingScreen") == null, what: "the local character");
        }
    }
}
