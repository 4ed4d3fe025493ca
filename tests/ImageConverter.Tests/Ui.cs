using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The window and its dialogs run on the test's thread; one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageConverter.Tests
{
    /// <summary>
    /// Drives the program's forms as a user would: their handlers by name, and the next modal dialog.
    /// </summary>
    static class Ui
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public static object Call(object target, string name, params object[] args)
        {
            // Single throws unless exactly one method fits. A null argument fits any parameter
            // type.
            MethodInfo method = target.GetType().GetMethods(Private | BindingFlags.Public).Single(m => m.Name == name
                && m.GetParameters().Length == args.Length
                && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // The handler's own exception is rethrown with its stack, so tests see its real
                // type and message rather than TargetInvocationException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static object Click(object target, string handler)
        {
            // Handlers get a null sender.
            return Call(target, handler, null, EventArgs.Empty);
        }

        public static T Get<T>(object target, string field)
        {
            Type type = target.GetType();
            // GetField does not return a base class's private fields, so the base types are
            // searched in turn. A name that no type has ends at a null type and throws.
            while (type.GetField(field, Private) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(field, Private).GetValue(target);
        }

        /// <summary>Once the next modal dialog (of those that the filter takes) shows, hands it to answer, which must close it.</summary>
        public static void OnNextDialog(Action<Form> answer, Func<Form, bool> filter = null)
        {
            // This Windows Forms timer ticks on this thread, so it must be set up before the
            // blocking ShowDialog; it keeps polling every 100 ms until that dialog is up.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // The last match is the most recently opened dialog.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && (filter == null || filter(f)));
                if (dialog == null)
                {
                    return;
                }
                // The timer stops first, so answer runs only once.
                timer.Stop();
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }

        /// <summary>Types the path into Mono's file dialog and accepts it, once it shows.</summary>
        public static void AnswerFileDialog(FileDialog fileDialog, string path)
        {
            OnNextDialog(delegate
            {
                // These are the names of Mono's private fields.
                Get<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
                Get<Button>(fileDialog, "openSaveButton").PerformClick();
            });
        }

        /// <summary>Closes the next dialog (of those that the filter takes) and returns the texts it showed.</summary>
        public static Func<string> CloseNextDialog(Func<Form, bool> filter = null)
        {
            // shown stays null until the dialog has been closed, so call the result only after the
            // blocking call returns.
            string shown = null;
            OnNextDialog(delegate (Form dialog)
            {
                shown = string.Join("\n", Texts(dialog));
                dialog.Close();
            }, filter);
            return () => shown;
        }

        static System.Collections.Generic.IEnumerable<string> Texts(object control)
        {
            // Only the form's own string fields and the Text of its direct child controls are
            // collected; nested controls are not.
            foreach (FieldInfo field in control.GetType().GetFields(Private))
            {
                if (field.FieldType == typeof(string))
                {
                    yield return (string)field.GetValue(control);
                }
            }
            foreach (Control child in ((Control)control).Controls)
            {
                yield return child.Text;
            }
        }

        /// <summary>A picture of coloured blocks, saved as PNG in a new temporary folder.</summary>
        public static string Picture(int width = 256, int height = 192)
        {
            string path = Path.Combine(TempFolder(), "picture.png");
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Navy);
                graphics.FillRectangle(Brushes.Yellow, width / 4, height / 4, width / 2, height / 2);
                graphics.FillEllipse(Brushes.Red, width / 3, height / 3, width / 3, height / 3);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        public static string TempFolder()
        {
            // Each call makes a new folder; none is deleted here.
            string folder = Path.Combine(Path.GetTempPath(), "SpectraTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
