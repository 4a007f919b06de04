/*
 * Acts as the app's page layout and its license gate. On first initialization it asks LicenseAPI
 * whether a valid license exists; if not, it shows a modal that leads the user from entering a
 * name and email, through a mail-sent notice, to typing and activating a license key. It also
 * makes sure the bundled ffmpeg executable is copied out of the app package to the path Globals
 * reports. The UI is built by hand in BuildRenderTree from small helpers, each wrapped in its own
 * region. All of it is driven by the boolean flags and message strings held on the component,
 * which the event handlers change before Blazor re-renders.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using VideoBox.Classes;
using VideoBox.License;
using CommunityToolkit.Maui.Storage;
using System.Text.RegularExpressions;

namespace VideoBox.Views.Layout;
public class MainLayout : LayoutComponentBase
{
    #region Properties

    /// <summary>
    /// Single LicenseAPI instance shared by CheckLicense, GenerateLicense and VarifyLicense.
    /// </summary>
    LicenseAPI lic = new LicenseAPI();
    [Inject] IFileSaver FileSave { get; set; } = default!;
    bool OpenLicenseActivatedModel { get; set; }
    /// <summary>
    /// Starts true, so the activation modal stays hidden until CheckLicense reports otherwise;
    /// false means the activation modal is shown.
    /// </summary>
    bool IsVideoBoxActivated { get; set; } = true;
    bool IsAppSettingHasIssue { get; set; }

    /// <summary>
    /// Chooses which form the activation modal shows: true for the license-key form, false for the
    /// name-and-email form.
    /// </summary>
    bool IsEntreLicenseScreen { get; set; }
    bool IsShowLicenseKey { get; set; }
    bool IsShowMailSentPopup { get; set; }

    string License { get; set; } = string.Empty;
    string CustName { get; set; } = string.Empty;
    string CustEmail { get; set; } = string.Empty;


    /// <summary>
    /// Validation and failure texts shown under the inputs; an empty string still renders an empty
    /// error label.
    /// </summary>
    string LicenseMsg { get; set; } = string.Empty;
    string CustNameMsg { get; set; } = string.Empty;
    string CustEmailMsg { get; set; } = string.Empty;
    string Message { get; set; } = string.Empty;
    /// <summary>
    /// Separate from CustEmailMsg: it holds only the CreateBonusCode failure text, and
    /// CheckEmptyFields never clears it.
    /// </summary>
    string CustEmailMessage { get; set; } = string.Empty;

    protected override async Task OnInitializedAsync()
    {

        // License status is fetched before ffmpeg is extracted; if CheckLicense throws, LoadFiles
        // is not reached.
        await CheckLicense();
        await LoadFiles();

    }
    #endregion


    #region License

    private async Task CheckLicense()
    {
        IsVideoBoxActivated = await lic.IsHaveValidLicense();

    }

    /// <summary>
    /// Runs on "Get licence". It validates name and email, then asks LicenseAPI to create a code
    /// for them. On success it keeps the activation modal open while showing the mail-sent notice,
    /// whose button leads to EnterLicenseScreen.
    /// </summary>
    private async Task GenerateLicense()
    {
        if (CheckEmptyFields())
        {
            bool issave = await lic.CreateBonusCode(CustName, CustEmail);

            if (issave)
            {
                // Kept false so the activation modal remains visible behind the notice and is
                // ready to switch to the key form.
                IsVideoBoxActivated = false;
                IsShowMailSentPopup = true;
            }
            else
            {

                CustEmailMessage = "Something went wrong, please try again..";
            }

        }

    }

    /// <summary>
    /// Runs on "Activate License". An empty or whitespace key sets the required message without any
    /// API call. Otherwise IsSaleOpen decides whether RegisterBonus is tried with the name and
    /// email entered earlier plus the key.
    /// </summary>
    private async Task VarifyLicense()
    {
        if (string.IsNullOrWhiteSpace(License))//CHECK EMPTY FIELD
        {
            LicenseMsg = "This field is required";

        }
        else if (await lic.IsSaleOpen(License))//CHECK IF SALE IS OVER
        {

            bool issave = await lic.RegisterBonus(CustName, CustEmail, License);//INSERT RECORD AND CREATE LICENSE FILE

            if (issave)
            {
                // This hides the activation modal, and the next flag shows the success notice.
                IsVideoBoxActivated = true;
                OpenLicenseActivatedModel = true;
            }
            else
            {
                LicenseMsg = "License couldn't varified";
            }
        }
        else
        {
            LicenseMsg = " you have entered incorrect license";
        }
    }

    /// <summary>
    /// Handler of the mail-sent notice button: hides that notice and switches the still-open
    /// activation modal to the key form.
    /// </summary>
    private void EnterLicenseScreen()
    {
        IsShowMailSentPopup = false;
        IsVideoBoxActivated = false;
        IsEntreLicenseScreen = true;
    }

    /// <summary>
    /// Back button of the key form: returns the modal to the name-and-email form, keeping the
    /// values already typed.
    /// </summary>
    private void OpenNameEmailModel()
    {
        IsVideoBoxActivated = false;
        IsEntreLicenseScreen = false;
    }

    /// <summary>
    /// Clears both messages, then sets one per failing field, so name and email errors can show
    /// together. Example: an empty name with "a@b" sets the required message for name and the
    /// invalid-email message, and returns false.
    /// </summary>
    private bool CheckEmptyFields()
    {
        CustNameMsg = string.Empty;
        CustEmailMsg = string.Empty;
        bool isvalid = true;
        if (!string.IsNullOrEmpty(CustName))
        {

            CustNameMsg = string.Empty;
        }
        else
        {
            CustNameMsg = "This field is required";
            isvalid = false;
        }

        // IsNullOrEmpty lets a whitespace-only email past this check, but it then fails the regex;
        // a whitespace-only name is accepted.
        if (!string.IsNullOrEmpty(CustEmail))
        {
            if (IsValidEmail(CustEmail))
            {
                CustEmailMsg = string.Empty;
            }

            else
            {
                CustEmailMsg = "Please enter valid email.";
                // Returning here has the same result as setting isvalid to false, since nothing
                // follows the email check.
                return false;
            }

        }
        else
        {
            CustEmailMsg = "This field is required";
            isvalid = false;
        }

        return isvalid;

    }


    public static bool IsValidEmail(string email)
    {
        try
        {
            string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }
    #endregion
    #region FFmpeg
    /// <summary>
    /// Extracts the packaged ffmpeg executable only when no file exists at the target path, so an
    /// existing file is never replaced.
    /// </summary>
    private async Task LoadFiles()
    {
        string ffmpegPath = Globals.GetFfmpegPath();
        if (!File.Exists(ffmpegPath))
        {

            // The parent folder is created first because FileStream with FileMode.Create fails
            // when the directory is missing.
            string directory = Path.GetDirectoryName(ffmpegPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using Stream StreamResource = await FileSystem.OpenAppPackageFileAsync(Globals.FFMPEGEXE);
            using FileStream FileOutput = new FileStream(ffmpegPath, FileMode.Create, FileAccess.Write);
            await StreamResource.CopyToAsync(FileOutput);
            // A file created through FileStream on Unix-like systems is not executable by default.
            // Owner read, write and execute are therefore set so the copy can be launched.
            if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(ffmpegPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

    }

    #endregion

    #region Rendering

    /// <summary>
    /// Added as a valueless attribute to every element and every markup string below, so styles
    /// keyed to this attribute apply to all of them.
    /// </summary>
    private const string Scope = "b-985onk1f70";

    /// <summary>
    /// Lays out the page shell around Body, then appends the activation modal and two notices after
    /// it. All three are always rendered; only their CSS classes decide whether they are visible.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, Scope);
        builder.OpenElement(3, "main");
        builder.AddAttribute(4, Scope);
        builder.OpenElement(5, "article");
        builder.AddAttribute(6, "class", "content");
        builder.AddAttribute(7, Scope);
        builder.AddContent(8, Body);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Sequence numbers 9, 10 and 11 give each region a fixed identity, so the two
        // RenderInfoModal calls are diffed separately.
        RenderActivationModal(builder, 9);

        RenderInfoModal(builder, 10, IsShowMailSentPopup, "Mail Sent Successfully",
            "Your license has been successfully generated and emailed to you. Please check your inbox for further details.",
            "Enter License", EventCallback.Factory.Create<MouseEventArgs>(this, EnterLicenseScreen));

        RenderInfoModal(builder, 11, OpenLicenseActivatedModel, "License Activation Successful",
            "Your license has been successfully activated. You can now enjoy using Video Box!",
            "Okay", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLicenseActivatedModel = false));
    }

    private void RenderActivationModal(RenderTreeBuilder builder, int sequence)
    {
        // Opening a region gives the helper its own sequence numbering starting at 0, which is why
        // every helper can reuse small numbers without clashing.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        // "show d-block" makes the modal display without Bootstrap's script; it is added only
        // while the app is not activated.
        builder.AddAttribute(1, "class", "modal fade " + (IsVideoBoxActivated ? "" : "show d-block"));
        builder.AddAttribute(2, "id", "exampleModal-3");
        builder.AddAttribute(3, "tabindex", "-1");
        builder.AddAttribute(4, "aria-labelledby", "exampleModal-3Label");
        builder.AddAttribute(5, "aria-hidden", !IsVideoBoxActivated);
        builder.AddAttribute(6, Scope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "modal-dialog  modal-dialog-centered modal-md");
        builder.AddAttribute(9, Scope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "modal-content");
        builder.AddAttribute(12, Scope);
        builder.AddMarkupContent(13, ModalHeader("exampleModal-3Label", "Video Box"));
        // The distinct sequence numbers 14 and 15 let the renderer replace one form with the other
        // instead of patching mismatched content.
        if (IsEntreLicenseScreen)
        {
            RenderLicenseKeyForm(builder, 14);
        }
        else
        {
            RenderNameEmailForm(builder, 15);
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderLicenseKeyForm(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-body");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, FormHeading("Activate Your Video Joiner App"));
        RenderField(builder, 4, "Licence Key", "Enter your license key..", null, "off", License, value => License = value);
        RenderError(builder, 5, LicenseMsg);
        builder.CloseElement();
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "modal-footer");
        builder.AddAttribute(8, Scope);
        RenderButton(builder, 9, "btn btn-cust", false, "Back", EventCallback.Factory.Create<MouseEventArgs>(this, OpenNameEmailModel));
        // VarifyLicense reads CustName and CustEmail, so this form relies on the values entered in
        // the name-and-email form.
        RenderButton(builder, 10, "btn btn-cust", false, "Activate License", EventCallback.Factory.Create<MouseEventArgs>(this, VarifyLicense));
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderNameEmailForm(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-body");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, FormHeading("Please enter your name and email to get licence key"));
        RenderField(builder, 4, "Name", "Enter your name here", null, "nope", CustName, value => CustName = value);
        RenderError(builder, 5, CustNameMsg);
        RenderField(builder, 6, "Email", "Enter your email here", "newPw", "nope", CustEmail, value => CustEmail = value);
        RenderError(builder, 7, CustEmailMsg);
        // Shows the CreateBonusCode failure below the email validation error.
        RenderError(builder, 8, CustEmailMessage);
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "modal-footer");
        builder.AddAttribute(11, Scope);
        RenderButton(builder, 12, "btn btn-cust", false, "Get licence", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateLicense));
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderInfoModal(RenderTreeBuilder builder, int sequence, bool isShown, string title, string text, string buttonText, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        // The inverse of the activation modal: here "show d-block" is added when the flag is true.
        builder.AddAttribute(1, "class", "modal fade " + (isShown ? "show d-block" : ""));
        builder.AddAttribute(2, "id", "exampleModal-2");
        builder.AddAttribute(3, "tabindex", "-1");
        builder.AddAttribute(4, "aria-labelledby", "exampleModal-2Label");
        builder.AddAttribute(5, "aria-hidden", !isShown);
        builder.AddAttribute(6, Scope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "modal-dialog  modal-dialog-centered");
        builder.AddAttribute(9, Scope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "modal-content");
        builder.AddAttribute(12, Scope);
        builder.AddMarkupContent(13, ModalHeader("exampleModal-2Label", title));
        // The body is fixed markup with text inserted unencoded, so any tags in text are parsed as
        // HTML.
        builder.AddMarkupContent(14,
            $"<div class=\"modal-body\" {Scope}><div class=\"modal-form-sec text-center\" {Scope}>" +
            $"<img src=\"assets/images/check.png\" width=\"80\" alt=\"image\" {Scope}>" +
            $"<div class=\"mt-3 text-center h5\" {Scope}>{text}</div></div></div>");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "modal-footer");
        builder.AddAttribute(17, Scope);
        // Only the notice buttons carry the dismiss attribute; onClick still changes the flag that
        // controls visibility on the next render.
        RenderButton(builder, 18, "btn btn-cust btn-common", true, buttonText, onClick);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderField(RenderTreeBuilder builder, int sequence, string label, string placeholder, string? id, string autocomplete, string value, Action<string> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-items-center gap-2 mb-2");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, $"<label class=\"cust-lab\" {Scope}>{label}</label>");
        builder.OpenElement(4, "input");
        builder.AddAttribute(5, "type", "text");
        builder.AddAttribute(6, "class", "form-control");
        builder.AddAttribute(7, "placeholder", placeholder);
        // The id attribute is skipped when null, and its sequence number 8 stays reserved so the
        // following numbers do not shift.
        if (id != null)
        {
            builder.AddAttribute(8, "id", id);
        }
        builder.AddAttribute(9, "autocomplete", autocomplete);
        // Together with the binder and SetUpdatesAttributeName, this reproduces @bind. The setter
        // runs on change, when the input is committed rather than on each keystroke, and the
        // renderer knows the event updates "value".
        builder.AddAttribute(10, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(12, Scope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderError(RenderTreeBuilder builder, int sequence, string message)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "error error-set-lic");
        builder.AddAttribute(2, Scope);
        // The label is always emitted, even when the message is empty.
        builder.AddContent(3, message);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderButton(RenderTreeBuilder builder, int sequence, string cssClass, bool dismissModal, string text, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", cssClass);
        if (dismissModal)
        {
            // Bootstrap data attribute that closes the surrounding modal when clicked.
            builder.AddAttribute(3, "data-bs-dismiss", "modal");
        }
        builder.AddAttribute(4, "onclick", onClick);
        builder.AddAttribute(5, Scope);
        builder.AddContent(6, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns raw markup for the header with logo and title. The id matches the modal's
    /// aria-labelledby. The title is inserted unencoded, and every caller here passes fixed text.
    /// </summary>
    private static string ModalHeader(string id, string title)
    {
        return $"<div class=\"modal-header\" {Scope}><h1 class=\"modal-title fs-3 mb-0\" id=\"{id}\" {Scope}>" +
               $"<img src=\"assets/images/Video-Box-Logo-white.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\" {Scope}>{title}</h1></div>";
    }

    private static string FormHeading(string text)
    {
        return $"<div class=\"mt-0 text-left h6 mb-3 fw-600\" {Scope}>{text}</div>";
    }

    #endregion
}
