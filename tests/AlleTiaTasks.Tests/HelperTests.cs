/*
 * Unit checks of the string and byte extension methods in AlleTia.Tasks.Helpers, run without the
 * harness or the device.
 */
using System;
using AlleTia.Tasks.Helpers;
using Xunit;

namespace AlleTia.Tasks.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DecryptOfEncryptGivesTheTextBackOnlyWithTheSamePassword()
        {
            // Encrypt and Decrypt return tasks, and .Result waits for them; decrypting with a
            // different key must not give the plaintext back.
            var secret = "Пароль сервера: iv-pass".Encrypt("ключ").Result;
            Assert.NotEqual("Пароль сервера: iv-pass", secret);
            Assert.Equal("Пароль сервера: iv-pass", secret.Decrypt("ключ").Result);
            Assert.NotEqual("Пароль сервера: iv-pass", secret.Decrypt("другой ключ").Result);
        }

        [Fact]
        public void HexAndDashedFormsRoundTrip()
        {
            var bytes = new byte[] { 0xAB, 0xCD, 0xEF, 0x12, 0x34 };
            Assert.Equal("ABCDEF1234", bytes.ToHexString());
            // The dashed form groups the hex digits in fours from the left and leaves a shorter
            // last group, so ten digits become ABCD-EF12-34.
            Assert.Equal("ABCD-EF12-34", bytes.ToHexString().ToDashedString());
            // Lower-case input comes back in upper case.
            Assert.Equal("ABCD-EF12", "abcd-ef12".ToDashedString());
            // ToByteArray reads the dashed form back to the original five bytes, skipping the
            // dashes.
            Assert.Equal(bytes, "ABCD-EF12-34".ToByteArray());
            Assert.Equal(string.Empty, ((string)null).ToDashedString());
        }

        [Fact]
        public void QuotingJoiningAndCapitalizing()
        {
            // Quoting wraps the text in double quotes and doubles each inner quote, so a"b becomes
            // "a""b"; null quotes to an empty pair.
            Assert.Equal("\"a\"\"b\"", "a\"b".ToQuotedString());
            Assert.Equal("\"\"", ((string)null).ToQuotedString());
            Assert.Equal("(x)", "x".ToBrackettedString());
            // A null separator joins with nothing between the parts, and a null array joins to an
            // empty string.
            Assert.Equal("ab", new[] { "a", "b" }.Join(null));
            Assert.Equal(string.Empty, ((string[])null).Join());
            Assert.Equal("Задача", "задача".Capitalize());
            // A string with no letter to raise comes back unchanged.
            Assert.Equal(" ", " ".Capitalize());
        }
    }
}
