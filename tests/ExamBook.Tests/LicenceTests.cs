/*
 * Checks licensing on a copy that has no registration, together with the persistence of
 * UserSettings, against files in the test output folder. Before each test the constructor deletes
 * Data/ExamBook.key and Data/App.settings, and Dispose deletes them again afterwards, so no test
 * sees a key or settings left by another. Greca is built from a saved or fresh IdAnchor, as the
 * tests do, and must reject both a missing key and a wrong key. Computing.User_id must be a fixed
 * code of 32 hex digits.
 */
using System;
using System.IO;
using ExamBook.Code;
using Xunit;

namespace ExamBook.Tests
{
    /// <summary>
    /// Копия не зарегистрирована: проверки лицензии, как их строит MainWindow.Registration
    /// </summary>
    public class LicenceTests : IDisposable
    {
        private readonly string keyFile;
        private readonly string settingsFile;

        public LicenceTests()
        {
            // keyFile and settingsFile are built from the current directory, so that directory is
            // set to the output folder before the paths are combined.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            keyFile = Path.Combine(Environment.CurrentDirectory, "Data", "ExamBook.key");
            settingsFile = Path.Combine(Environment.CurrentDirectory, "Data", "App.settings");
            // Calling Dispose here clears files left behind by an earlier test, so each test
            // starts with no key file and no saved settings.
            Dispose();
        }

        public void Dispose()
        {
            File.Delete(keyFile);
            File.Delete(settingsFile);
        }

        [Fact]
        public void UnregisteredCopyIsRefused()
        {
            Greca crypto = new Greca(new UserSettings().IdAnchor);
            Assert.False(crypto.CheckKeyFile());
            Assert.NotEqual(Computing.GetHashMacAddress().Trim(), Greca.LoadRegedit()["Greca"].Trim());
            // Номер копии расшифровывается из строки anchor
            Assert.Matches("^[0-9]{10}$", crypto.Send);
        }

        [Fact]
        public void WrongActivationKeyIsRefusedAndItsKeyFileDoesNotPass()
        {
            Greca crypto = new Greca(new UserSettings().IdAnchor);
            Assert.False(crypto.CheckKey("0123456789"));

            // CreateKeyFile writes the file even for a key that CheckKey has just rejected;
            // reading that file back must still fail, both with the same Greca and with a new one
            // built from its anchor.
            crypto.CreateKeyFile("0123456789");
            Assert.True(File.Exists(keyFile));
            Assert.False(crypto.CheckKeyFile());
            Assert.False(new Greca(crypto.IdAnchor).CheckKeyFile());
        }

        [Fact]
        public void SavedAnchorIsKeptAndUnknownOneReplaced()
        {
            Greca crypto = new Greca();
            Assert.Equal(crypto.IdAnchor, new Greca(crypto.IdAnchor).IdAnchor);
            Assert.Equal(crypto.Send, new Greca(crypto.IdAnchor).Send);
            // An anchor that Greca() produced itself is kept and gives the same Send, but an
            // anchor of "0" is replaced by a new one.
            Assert.NotEqual("0", new Greca("0").IdAnchor);
        }

        [Fact]
        public void SettingsKeepWhatSaveWrote()
        {
            UserSettings settings = new UserSettings();
            // The settings file was deleted by the constructor, so a fresh UserSettings starts
            // with CountStarting at 1.
            Assert.Equal(1, settings.CountStarting);
            settings.IdAnchor = new Greca().IdAnchor;
            settings.CountStarting = 3;
            settings.PasswordLogotype = "пароль";
            settings.Save();

            UserSettings loaded = new UserSettings();
            Assert.Equal(settings.IdAnchor, loaded.IdAnchor);
            Assert.Equal(3, loaded.CountStarting);
            Assert.Equal("пароль", loaded.PasswordLogotype);
        }

        [Fact]
        public void SettingsFromAnotherComputerAreIgnored()
        {
            UserSettings settings = new UserSettings();
            // ComputingIndividual is changed before Save. The file is still written, but a new
            // UserSettings ignores it and reports CountStarting 1 rather than 5.
            settings.ComputingIndividual = new byte[20];
            settings.CountStarting = 5;
            settings.Save();

            Assert.True(File.Exists(settingsFile));
            Assert.Equal(1, new UserSettings().CountStarting);
        }

        [Fact]
        public void ComputerCodeIsThirtyTwoHexDigitsAndStable()
        {
            Assert.Matches("^[0-9A-F]{32}$", Computing.User_id);
            // СodingId(3) must return the same code as User_id, so the code comes out the same on
            // every call.
            Assert.Equal(Computing.User_id, Computing.СodingId(3));
        }
    }
}
