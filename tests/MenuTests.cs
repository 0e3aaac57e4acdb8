/*
 * Tests for the login menu that drive the game through the shared fixture. Typed keystrokes are
 * queued in WindowInputCapturer.myCharacters and consumed by the next frame. Menu flags are read
 * from CLogin's private fields by name through GameFixture.Field. Because the class is in the
 * xUnit collection "Game", it shares one GameFixture with the other test classes in that
 * collection, and they do not run in parallel with it.
 */
using Microsoft.Xna.Framework;
using Nuclex;
using Xunit;

namespace GameDemo.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds one queued keystroke; for keys that carry no character, such as BackSpace or
        /// Enter, Chars is left as '\0'.
        /// </summary>
        private static Character Typed(characterType type, char c = '\0')
        {
            Character character = new Character();
            character.CharaterType = type;
            character.Chars = c;
            return character;
        }

        [Fact]
        public void TypedNameWithBackspaceReachesThePlayerOnEnter()
        {
            fixture.Init();
            // Worked example: "Bobx" followed by one BackSpace leaves "Bob". Until Enter arrives,
            // the frame must not create the player.
            foreach (char c in "Bobx")
                WindowInputCapturer.myCharacters.Add(Typed(characterType.Char, c));
            WindowInputCapturer.myCharacters.Add(Typed(characterType.BackSpace));
            fixture.Run(() => fixture.game.RunOneFrame());
            Assert.False(GlobalInfo.bCreatePlayer);

            WindowInputCapturer.myCharacters.Add(Typed(characterType.Enter));
            fixture.Run(() => fixture.game.RunOneFrame());
            Assert.Equal("Bob", GlobalInfo.player.name);
            Assert.True(GlobalInfo.bCreatePlayer);
        }

        [Fact]
        public void HelpAndSettingsOpenAndGoBackToTheMenu()
        {
            fixture.Init();
            CLogin login = null;
            fixture.Run(() => login = new CLogin(fixture.game.Services, (GraphicsDeviceManager)fixture.game.Services.GetService(typeof(IGraphicsDeviceManager))));
            // Each click runs one CLogin.Update inside the fixture, so the assertions after a
            // click see the state that this single update produced.
            void Click(float x, float y) => fixture.Click(x, y, () => fixture.Run(() => login.Update(new GameTime())));

            Click(390, 520);
            Assert.True(GameFixture.Field<bool>(login, "bhelp"));
            Assert.False(GameFixture.Field<bool>(login, "isInMainManu"));
            Click(390, 590);
            Assert.False(GameFixture.Field<bool>(login, "bhelp"));
            Assert.True(GameFixture.Field<bool>(login, "isInMainManu"));

            Click(390, 450);
            Assert.True(GameFixture.Field<bool>(login, "bsettings"));
            Assert.False(GameFixture.Field<bool>(login, "isInMainManu"));
            Click(390, 590);
            Assert.False(GameFixture.Field<bool>(login, "bsettings"));
            Assert.True(GameFixture.Field<bool>(login, "isInMainManu"));
        }
    }
}
