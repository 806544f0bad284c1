using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The message boxes of one process share Application.OpenForms, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NotaDeEntrega.DA.Tests
{
    /// <summary>
    /// Runs a call and closes each message box it shows (answering Cancel), returning their texts.
    /// Mono's message box keeps its text in the private field msgbox_text.
    /// </summary>
    static class Boxes
    {
        public static List<string> Shown(Action action)
        {
            List<string> texts = new List<string>();
            HashSet<Form> closed = new HashSet<Form>();
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in new ArrayList(Application.OpenForms))
                {
                    if (!closed.Add(box)) continue;
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }
    }
}
