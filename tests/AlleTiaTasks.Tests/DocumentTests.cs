/*
 * End-to-end checks of the document screens. Each test builds a fresh AppHarness, signs in to the
 * root page and opens a section directly. It then drives the device by tapping and typing visible
 * text, and judges the result by what AndroidDevice.Show returns or what the device output
 * records. Disposing the harness at the end of each using block pauses the app and stops its
 * server, so no test sees another's server state.
 */
using System;
using System.IO;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Pages.Docs;
using AlleTia.Tasks.Pages.Tasks;
using Android.StandIn;
using Xunit;

namespace AlleTia.Tasks.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void DocumentsLoadAndSearchFindsByTextButNotWhenEmpty()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Documents, "Д-103");
                // Д-104 must be absent from this section's list, while Д-103 was already waited
                // for above.
                Assert.DoesNotContain("Д-104", AndroidDevice.Show());
                // Tapping Поиск once opens the search field; tapping again while the field is
                // empty only closes it, so the full list, Д-101 included, must remain.
                AndroidDevice.Tap("Поиск");
                app.WaitShown("editorFind");
                AndroidDevice.Tap("Поиск");
                app.WaitGone("editorFind");
                Assert.Contains("Д-101", AndroidDevice.Show());

                // With text typed, the second tap runs the search: Д-102 must show and Д-101 must
                // be filtered out.
                AndroidDevice.Tap("Поиск");
                AndroidDevice.Type("editorFind", "связи");
                AndroidDevice.Tap("Поиск");
                app.WaitShown("Д-102");
                Assert.DoesNotContain("Д-101", AndroidDevice.Show());
                // Pull-to-refresh reloads the unfiltered list, so Д-101 comes back.
                AndroidDevice.Refresh();
                app.WaitShown("Д-101");
            }
        }

        [Fact]
        public void DocumentDetailShowsStateSideSumAndFiles()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Documents, "Д-101");
                AndroidDevice.Tap("Д-101");
                app.WaitFor<DocDetailPage>();
                app.WaitShown("ООО «Ромашка»");
                var shown = AndroidDevice.Show();
                Assert.Contains("На согласовании", shown);
                // Each \D accepts any non-digit separator, so 150 000,50 and 150,000.50 both pass
                // whatever culture formats the sum.
                Assert.Matches(@"150\D000\D50", shown);
                Assert.Contains("Спецификация", shown);
            }
        }

        [Fact]
        public void TappedFileIsWrittenToDownloadsAndViewedOrAToastTellsTheFailure()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Idle, "З-001");
                AndroidDevice.Tap("З-001");
                app.WaitShown("Форма отчёта");
                AndroidDevice.Tap("Форма отчёта");
                // The tapped file is saved under Download/AlleTia below the device storage root,
                // and the test reads it from there.
                var folder = Path.Combine(Android.OS.Environment.StorageRoot, "Download", "AlleTia");
                // Viewing shows up as a VIEW intent line in the device output; waiting for that
                // line first means the file has been written before it is read.
                Assert.True(AndroidDevice.WaitFor(() => app.Output.Contains("Intent: android.intent.action.VIEW")));
                Assert.Equal("Отчёт за квартал: выручка, расходы, итог.\n", File.ReadAllText(Path.Combine(folder, "Отчёт.txt")));
                // The intent must carry a file URI with a percent-encoded file name and the
                // text/plain type.
                Assert.Matches(@"Intent: android.intent.action.VIEW file:///\S+/Download/AlleTia/%D0%9E\S+\.txt text/plain", app.Output);

                // Putting an empty file where the folder was makes the next save fail, which must
                // show an error toast instead of an intent.
                Directory.Delete(folder, true);
                File.WriteAllText(folder, "");
                AndroidDevice.Tap("Форма отчёта");
                Assert.True(AndroidDevice.WaitFor(() => app.Output.Contains("Toast: Ошибка открытия файла.")));
            }
        }
    }
}
