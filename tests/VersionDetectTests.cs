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
    /// The caption that the check gives a form, as the main window asks for it, while the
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
        // A domain of its own runs a new check on the class's first use and reads the test's
        // App.config afresh: under the test host, this domain's settings come up empty once
        // System.Web (Print's HTML encoding) has been used.
        AppDomain domain = AppDomain.CreateDomain("caption", null, AppDomain.CurrentDomain.SetupInformation);
        domain.DoCallBack(UpdateCaption);
        string caption = (string) domain.GetData("caption");
        AppDomain.Unload(domain);
        return caption;
    }

    static void UpdateCaption()
    {
        Form form = new Form();
        VersionDetect.GetInstance().UpdateCaption(form, "CybeDor", MainForm.Version);
        AppDomain.CurrentDomain.SetData("caption", form.Text);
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
