/*
 * Checks that SurrogateSerializer, once given a FontSettingsSurrogateProvider, reads a font
 * written as XML with a name, a size, style words and a unit into a FontSetting, and writes a
 * FontSetting back out in that same XML form. Each test builds its own serializer, so the two
 * tests share no state.
 */
using System.Drawing;
using System.Text;
using BRARIVIA.Rendering.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's settings serializer (033's SurrogateSerializer with the FontSettingsSurrogateProvider
    // the services module hands it): a font saved in the old form (name, size, style flags) reads
    // back as the platform's FontSetting.
    public class SurrogateSerializerTests
    {
        [Fact]
        public void A_font_saved_in_the_old_form_reads_back_as_a_font_setting()
        {
            var serializer = new SurrogateSerializer();
            serializer.SetSurrogateProvider(new FontSettingsSurrogateProvider());
            // The style element holds two flag names separated by a space; each named flag turns
            // on the matching FontSetting property, and the flags not named stay false.
            const string saved =
                "<FontSettingsSurrogateProvider.FontSettingSurrogated xmlns=\"http://schemas.datacontract.org/2004/07/\">" +
                "<Name>Tahoma</Name><Size>10.7</Size><Style>Bold Strikeout</Style><Unit>3</Unit>" +
                "</FontSettingsSurrogateProvider.FontSettingSurrogated>";

            var font = serializer.Deserialize<FontSetting>(Encoding.UTF8.GetBytes(saved));

            // The stored size 10.7 is expected to come back as 10.
            Assert.Equal(("Tahoma", 10f), (font.FontFamily, font.Size));
            Assert.Equal((true, false, true, false), (font.Bold, font.Italic, font.Strikeout, font.Underline));
        }

        [Fact]
        public void A_font_setting_is_saved_in_the_old_form_and_reads_back()
        {
            var serializer = new SurrogateSerializer();
            serializer.SetSurrogateProvider(new FontSettingsSurrogateProvider());

            // Italic and Underline set here must appear in the written style element in that
            // order, next to a unit of 3.
            var saved = serializer.Serialize(new FontSetting("Tahoma", 10) { Italic = true, Underline = true });
            var font = serializer.Deserialize<FontSetting>(saved);

            Assert.Contains("<Name>Tahoma</Name><Size>10</Size><Style>Italic Underline</Style><Unit>3</Unit>", Encoding.UTF8.GetString(saved));
            Assert.Equal(("Tahoma", 10f), (font.FontFamily, font.Size));
            Assert.Equal((false, true, false, true), (font.Bold, font.Italic, font.Strikeout, font.Underline));
        }
    }
}
