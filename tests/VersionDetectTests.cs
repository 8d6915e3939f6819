using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using CybeDor.Common;
using CybeDor.Forms;
using Xunit;

public class VersionDetectTests
{
    /// <summary>
    /// The caption that a new check gives a form, as the main window asks for it, while the
    /// listener answers the check with the served text (null: nothing answers).
    /// </summary>
    static string Caption(HttpListener listener, string served)
    {
        if (served != null)
        {
            listener.BeginGetContext(delegate(IAsyncResult result)
            {
                HttpListenerContext context = listener.EndGetContext(result);
                byte[] body = Encoding.ASCII.GetBytes(served);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
        }
        VersionDetect versionDetect = (VersionDetect) Activator.CreateInstance(typeof(VersionDetect), true);
        Form form = new Form();
        versionDetect.UpdateCaption(form, "CybeDor", MainForm.Version);
        return form.Text;
    }

    [Fact]
    public void TheCaptionHintsAtAServedVersionThatDiffersFromTheRunningOne()
    {
        // The test's App.config points the check at this port of this machine.
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:48213/");
        listener.Start();
        Assert.Equal("CybeDor v1.0 (Get v2.0 from http://updates.example)", Caption(listener, "2.0\n"));
        Assert.Equal("CybeDor v1.0", Caption(listener, MainForm.Version));
        listener.Stop();
        Assert.Equal("CybeDor v1.0", Caption(listener, null));
    }
}
