/*
 * Drives the agreement window modally. Its Shown handler ticks the single check box and clicks the
 * default button, so ShowModal reports acceptance, while a window closed by its abort button
 * reports false.
 */
using System.Linq;
using Eto.Forms;
using Xunit;
using ZenviNia.Forms;

namespace ZenviNia.Tests
{
    public class EulaTests
    {
        [Fact]
        public void AcceptOpensOnlyOnceTheBoxIsTickedAndCloseDeclines()
        {
            if (Application.Instance == null)
                new Application(Eto.Platforms.Gtk);
            EulaForm form = new EulaForm();
            // Starts true, so the later false assertion proves the button really began disabled.
            bool enabledBefore = true;
            form.Shown += (s, e) =>
            {
                enabledBefore = form.DefaultButton.Enabled;
                form.Children.OfType<CheckBox>().Single().Checked = true;
                form.DefaultButton.PerformClick();
            };
            Assert.True(form.ShowModal());
            Assert.False(enabledBefore);
            Assert.StartsWith("EULA not found", form.Children.OfType<TextArea>().Single().Text);
            EulaForm declined = new EulaForm();
            declined.Shown += (s, e) => declined.AbortButton.PerformClick();
            Assert.False(declined.ShowModal());
        }
    }
}
