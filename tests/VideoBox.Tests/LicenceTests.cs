using System.Diagnostics;
using Bunit;
using Microsoft.AspNetCore.Components;
using VideoBox.License;
using VideoBox.Views.Layout;

namespace VideoBox.Tests;

// The licence server stand-in on a loopback port, with the app pointed at it.
public sealed class LicenseServer : IDisposable
{
    readonly Process _server;

    public LicenseServer()
    {
        var url = TestHost.LoopbackUrl();
        // The constructor blocks until the server prints ASP.NET Core's "Now listening on" line,
        // so requests made afterwards reach a listening server.
        _server = TestHost.StartAsync("LicenseServer.dll", url, "Now listening on").GetAwaiter().GetResult();
        // The variable must be set before a test creates LicenseAPI. xUnit builds the class
        // fixture before the first test instance, which guarantees that order.
        Environment.SetEnvironmentVariable("VIDEOBOX_CUSTOMER_API", url + "/api/");
    }

    /// <summary>
    /// Kill(true) ends the whole process tree started through dotnet.
    /// </summary>
    public void Dispose() => _server.Kill(true);
}

public sealed class LicenceTests : IClassFixture<LicenseServer>, IDisposable
{
    /// <summary>
    /// The file lies under the temporary Home's .config, the folder that TestHost sets as
    /// XDG_CONFIG_HOME.
    /// </summary>
    static readonly string LicenceFile = Path.Combine(TestHost.Home, ".config", "Valtevia", "VideoBox_2", "VideoBox_2.dat");

    readonly BunitContext _context = new();

    /// <summary>
    /// Taking the fixture here makes xUnit start the server before any test of this class.
    /// </summary>
    public LicenceTests(LicenseServer server) => _context.Services.AddFallbackServiceProvider(MauiProgram.CreateMauiApp().Services);

    public void Dispose()
    {
        _context.Dispose();
        File.Delete(LicenceFile);
    }

    static string ActivationModal(IRenderedComponent<MainLayout> layout) => layout.Find("#exampleModal-3").ClassName!;

    /// <summary>
    /// Empty error labels are dropped, so only messages actually shown are compared.
    /// </summary>
    static string[] Errors(IRenderedComponent<MainLayout> layout) =>
        layout.FindAll("label.error").Select(e => e.TextContent).Where(t => t != "").ToArray();

    static Task Enter(IRenderedComponent<MainLayout> layout, string placeholder, string value) =>
        layout.Find($"input[placeholder='{placeholder}']").ChangeAsync(new ChangeEventArgs { Value = value });

    [Fact]
    public void Without_a_licence_file_the_activation_modal_covers_the_app()
    {
        var layout = _context.Render<MainLayout>();

        Assert.Contains("show d-block", ActivationModal(layout));
        Assert.NotNull(layout.Find("input[placeholder='Enter your name here']"));
        Assert.NotNull(layout.Find("input[placeholder='Enter your email here']"));
    }

    [Fact]
    public async Task A_licence_file_is_checked_with_the_server_which_refuses_it()
    {
        // A licence file now exists, so the check has to ask the server, and the server's false
        // refuses it.
        new LicenseAPI().CreateFile("02:42:ac:11:00:02", "SALE-1", "videobox");
        Assert.False(await new LicenseAPI().IsHaveValidLicense());

        var layout = _context.Render<MainLayout>();

        // The layout's check completes after the first render, so the assertion is retried until
        // the modal shows.
        layout.WaitForAssertion(() => Assert.Contains("show d-block", ActivationModal(layout)));
    }

    [Fact]
    public async Task Getting_a_licence_checks_the_fields_then_reports_the_refusal()
    {
        var layout = _context.Render<MainLayout>();

        await layout.Click("Get licence");
        // Both the name field and the email field are empty, so each reports one required-field
        // error.
        Assert.Equal(["This field is required", "This field is required"], Errors(layout));

        await Enter(layout, "Enter your name here", "Ann");
        await Enter(layout, "Enter your email here", "ann@example");
        await layout.Click("Get licence");
        Assert.Equal(["Please enter valid email."], Errors(layout));

        await Enter(layout, "Enter your email here", "ann@example.com");
        await layout.Click("Get licence");
        // The form is now valid, yet the request still fails, because the server refuses it; the
        // success modal stays hidden.
        Assert.Equal(["Something went wrong, please try again.."], Errors(layout));
        Assert.DoesNotContain("show", layout.Modal("Mail Sent Successfully"));
    }

    [Fact]
    public async Task Activating_a_key_checks_it_with_the_server_and_Back_returns_to_the_name_form()
    {
        var layout = _context.Render<MainLayout>();
        await layout.Click("Enter License");
        Assert.NotNull(layout.Find("input[placeholder='Enter your license key..']"));

        await layout.Click("Activate License");
        Assert.Equal(["This field is required"], Errors(layout));

        await Enter(layout, "Enter your license key..", "VB-1234");
        await layout.Click("Activate License");
        // The comparison is exact, including the message's leading space.
        Assert.Equal([" you have entered incorrect license"], Errors(layout));
        // A refused key must leave no licence file behind, and the activation modal must still
        // cover the app.
        Assert.False(File.Exists(LicenceFile));
        Assert.Contains("show d-block", ActivationModal(layout));

        await layout.Click("Back");
        Assert.NotNull(layout.Find("input[placeholder='Enter your name here']"));
    }
}
