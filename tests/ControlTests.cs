/*
 * Tests the progress window and the control under Windows Forms by pumping messages on the test
 * thread. Form1 tests call the tick methods or pbSetTo directly, or let the timer run, then read
 * the window's single label and progress bar. Control tests subscribe recorders to every event.
 * They then connect to a local listener on port 3389, or to no listener at all, and check the
 * order and contents of the reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using RDPActiveXTest2;
using Xunit;

// Windows Forms under Mono wants one window thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ControlTests
{
    private List<string> events = new List<string>();

    private static Label label(Form1 form) => form.Controls.OfType<Label>().Single();

    private static ProgressBar bar(Form1 form) => form.Controls.OfType<ProgressBar>().Single();

    /// <summary>
    /// Runs Application.DoEvents every 10 ms, so timer ticks and BeginInvoke callbacks get to run,
    /// for up to 1000 rounds (at least ten seconds), then fails if done is still false.
    /// </summary>
    private static void pumpUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Only the timer moves the bar here, so each stage's caption is checked once the bar has moved
    /// past that stage's starting value.
    /// </summary>
    [Fact]
    public void progressWindowShowsEnglishCaptionsStageByStage()
    {
        LanguageBag.setLang(Lang.eng);
        using (Form1 form = new Form1(false, Lang.eng))
        {
            form.Show();
            form.timer1.Start();
            pumpUntil(() => bar(form).Value > 0);
            Assert.StartsWith("Connecting.", label(form).Text);
            form.pbSetTo(20);
            pumpUntil(() => bar(form).Value > 20);
            Assert.StartsWith("Logging in.", label(form).Text);
            form.pbSetTo(85);
            pumpUntil(() => bar(form).Value > 85);
            Assert.StartsWith("Opening RemoteApp.", label(form).Text);
        }
    }

    /// <summary>
    /// Ticks directly, without the timer. Fifty ticks are more than enough to reach the stage's
    /// ceiling, so the returned value is that ceiling.
    /// </summary>
    private static int tickUntilHalted(Form1 form, Action tick)
    {
        for (int i = 0; i < 50; i++)
        {
            tick();
        }
        return bar(form).Value;
    }

    /// <summary>
    /// Each stage stops one short of where the next begins: 19 below 20, 84 below 85, 99 below 100.
    /// </summary>
    [Fact]
    public void eachStageHaltsOneShortOfTheNext()
    {
        using (Form1 form = new Form1(false, Lang.eng))
        {
            Assert.Equal(19, tickUntilHalted(form, form.fn_prbar_1));
            form.pbSetTo(20);
            Assert.Equal(84, tickUntilHalted(form, form.fn_prbar_2));
            form.pbSetTo(85);
            Assert.Equal(99, tickUntilHalted(form, form.fn_prbar_3));
        }
    }

    /// <summary>
    /// From 20, one login tick gives 21 on a first login and 22 otherwise, and the caption differs
    /// in both wording and dots.
    /// </summary>
    [Theory]
    [InlineData(true, 21, "First-time logging in..")]
    [InlineData(false, 22, "Logging in..")]
    public void firstLoginClimbsOneATick(bool isFirst, int value, string caption)
    {
        LanguageBag.setLang(Lang.eng);
        using (Form1 form = new Form1(isFirst, Lang.eng))
        {
            form.pbSetTo(20);
            form.fn_prbar_2();
            Assert.Equal(value, bar(form).Value);
            Assert.Equal(caption, label(form).Text);
        }
    }

    /// <summary>
    /// The captions are compared exactly, padding included. Values outside 0 to 100 make pbSetTo
    /// throw an ArgumentException.
    /// </summary>
    [Fact]
    public void pbSetToCaptionFollowsStageAndLanguage()
    {
        LanguageBag.setLang(Lang.cn);
        using (Form1 form = new Form1(false, Lang.cn))
        {
            form.pbSetTo(19);
            Assert.Equal("连线中...    ", label(form).Text);
            form.pbSetTo(84);
            Assert.Equal("登录中...    ", label(form).Text);
            form.pbSetTo(100);
            Assert.Equal("开启程序中...  ", label(form).Text);
            Assert.ThrowsAny<ArgumentException>(() => form.pbSetTo(-1));
            Assert.ThrowsAny<ArgumentException>(() => form.pbSetTo(101));
        }
    }

    /// <summary>
    /// message is left out, so the expected strings run name, app, server, session, tscon, desc,
    /// connected.
    /// </summary>
    private TestHandler record(string name)
    {
        return (app_cname, server_name, session_id, use_tscon, message, desc, connected) =>
            this.events.Add(String.Join(" ", name, app_cname, server_name, session_id, use_tscon, desc, connected));
    }

    /// <summary>
    /// Showing the page creates the window handles that the client's BeginInvoke needs before any
    /// event can arrive.
    /// </summary>
    private UserControl1 control(Form page)
    {
        UserControl1 control = new UserControl1();
        control.testEvent += this.record("testEvent");
        control.onResult += this.record("onResult");
        control.onDiscon += this.record("onDiscon");
        control.onError += this.record("onError");
        control.onUnMask += () => this.events.Add("onUnMask");
        page.Controls.Add(control);
        page.Show();
        return control;
    }

    [Fact]
    public void connectOpensRemoteAppThenReportsDisconnect()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 3389);
        // ReuseAddress lets the port be bound again when tests follow each other quickly.
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        using (Form page = new Form())
        {
            this.control(page).connect("Notepad", "127.0.0.1", 7, true, false, (int) Lang.eng);
            // Blocks until the client's TCP connect arrives; the events themselves are only
            // delivered while pumpUntil runs.
            TcpClient server = listener.AcceptTcpClient();
            pumpUntil(() => this.events.Count == 2);
            Assert.Equal(new[] { "onUnMask", "onResult Notepad 127.0.0.1 7 True ||Notepad True" }, this.events);
            // Closing the server side makes the client read zero bytes and disconnect with reason
            // 3. connected is still true, so the page gets onDiscon.
            server.Close();
            pumpUntil(() => this.events.Count == 3);
            Assert.Equal("onDiscon Notepad 127.0.0.1 7 True 3 True", this.events[2]);
        }
        listener.Stop();
    }

    /// <summary>
    /// Nothing listens on 3389, so the connect fails with reason 516 before OnConnected; onError
    /// follows onUnMask with connected False.
    /// </summary>
    [Fact]
    public void connectWithNoServerReportsError()
    {
        using (Form page = new Form())
        {
            this.control(page).connect("Notepad", "127.0.0.1", 7, false, true, (int) Lang.cht);
            pumpUntil(() => this.events.Count == 2);
            Assert.Equal(new[] { "onUnMask", "onError Notepad 127.0.0.1 7 False 516 False" }, this.events);
        }
    }

    [Fact]
    public void testRaisesTestEvent()
    {
        using (Form page = new Form())
        {
            // test raises its event at once, with no message pumping needed.
            this.control(page).test("Notepad", "host", 3, true, "hi", "desc", false);
            Assert.Equal(new[] { "testEvent Notepad host 3 True desc False" }, this.events);
        }
    }
}
