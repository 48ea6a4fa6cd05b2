/*
 * Unit tests of the date and name formatting, the badge decryption and the offline login and mark
 * queues. The queue test works on the persisted Preferences, so it clears them first and leaves
 * both queues empty.
 */
using System;
using System.Linq;
using CheckPoint.Helpers;
using CheckPoint.Models;
using Xamarin.Essentials;
using Xunit;

namespace CheckPoint.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ShowDate_GivesHourMinuteAndPeriod_ShowName_PutsTheNameFirst()
        {
            // ShowDate is expected to turn a yyyyMMddHHmmss text into a 12-hour time: 093005 gives
            // 09:30 AM, and 120500, just past noon, gives 12:05 PM.
            Assert.Equal("09:30 AM", DisplayDataHelper.ShowDate("20261211093005"));
            Assert.Equal("12:05 PM", DisplayDataHelper.ShowDate("20261211120500"));
            Assert.Equal("Luis Garcia", DisplayDataHelper.ShowName("Garcia,Luis"));
            Assert.Equal("Luis", DisplayDataHelper.ShowName("Luis"));
        }

        [Fact]
        public void Decrypt_ReadsAnEncryptedBadge_AndThrowsOnWhatIsNoCipher()
        {
            // Round trip: Kiosk.Encrypt's output must decrypt back to the same pipe-separated
            // badge text with this key and IV.
            Assert.Equal("1|Serra, Marc|400|alritec/A100", CryptoHelper.Decrypt(Kiosk.Encrypt("1|Serra, Marc|400|alritec/A100"), "YOUR_DECRYPTION_KEY", "0000000000000000"));
            // Texts that are no cipher made with this key must throw rather than give text.
            Assert.ThrowsAny<Exception>(() => CryptoHelper.Decrypt("alritec/A100", "YOUR_DECRYPTION_KEY", "0000000000000000"));
            Assert.ThrowsAny<Exception>(() => CryptoHelper.Decrypt("bm90IGEgY2lwaGVyIHRleHQh", "YOUR_DECRYPTION_KEY", "0000000000000000"));
        }

        [Fact]
        public void OfflineQueues_KeepTheirOrder_AndEmpty()
        {
            Preferences.Clear();
            Login.InsertForStorage(new Login { usuario = "E001" });
            Login.InsertForStorage(new Login { usuario = "E002" });
            Mark.Insert(new Mark { hora = "1" });
            Mark.Insert(new Mark { hora = "2" });

            // Each Add appends at the end, so both queues read back in insertion order.
            Assert.Equal(new[] { "E001", "E002" }, Login.GetAll().Select(l => l.usuario));
            Assert.Equal(new[] { "1", "2" }, Mark.Get().Select(m => m.hora));

            Login.DeleteAll();
            Mark.Clear();
            Assert.Empty(Login.GetAll());
            Assert.Empty(Mark.Get());
        }
    }
}
