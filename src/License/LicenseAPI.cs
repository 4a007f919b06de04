/*
 * Checks and records a product license by posting form-encoded fields to a customer web service
 * and reading a plain true/false response body. RegisterBonus sends a network hardware address
 * with the sale code and customer details. On a true reply, it has CreateFile save the address,
 * sale code and product code as three newline-separated lines in a per-user application data file.
 * IsHaveValidLicense later reads those lines back and posts them for validation, so that file is
 * the state shared between registration and checking. Every request method returns false on a
 * non-success HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using VideoBox.Classes;
using System.Net.NetworkInformation;

namespace VideoBox.License;

public class LicenseAPI
{
    private HttpClient _client = Globals.Client;
    /// <summary>
    /// The VIDEOBOX_CUSTOMER_API environment variable overrides the default base address. Endpoint
    /// names are appended directly, so an override must end with a slash.
    /// </summary>
    private readonly string BaseCustomerAPI = Environment.GetEnvironmentVariable("VIDEOBOX_CUSTOMER_API") ?? "https://customerapi.valtevia.com/api/";

    public async Task<bool> IsHaveValidLicense()
    {

        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME);
        string filepath = Path.Combine(folder, Globals.APP_NAME + ".dat");

        // With no saved file, registration has not completed for this user, so the service is not
        // contacted at all.
        if (!File.Exists(filepath))
        {
            return false;
        }
        // The line order must match what CreateFile writes: address first, then sale code, then
        // product code.
        var filecontent = File.ReadAllText(filepath).Split('\n');
        string macAddr = filecontent[0];
        string saleCode = filecontent[1];
        string prodCode = filecontent[2];

        using var form = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("macaddr", macAddr),
            new KeyValuePair<string, string>("salecode", saleCode),
            new KeyValuePair<string, string>("prodcode", prodCode),
        });

        var request = new HttpRequestMessage(HttpMethod.Post,BaseCustomerAPI + "islicensevalid") { Content = form };
        var response = await _client.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            // Convert.ToBoolean accepts "True" or "False" text in any letter case and throws
            // FormatException on any other body, so an unexpected reply raises an exception
            // instead of returning false.
            bool ret = Convert.ToBoolean(await response.Content.ReadAsStringAsync());
            if (ret)
                return true;
            else
                return false;
        }
        return false;
    }
    public async Task<bool> CreateBonusCode(string custname, string custemail)
    {
        using var form = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("custname", custname),
            new KeyValuePair<string, string>("custemail", custemail),
              new KeyValuePair<string, string>("prodcode", "videobox"),
        });

        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "createbonuscode") { Content = form };
        var response = await _client.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            bool ret = Convert.ToBoolean(await response.Content.ReadAsStringAsync());
            if (ret)
                return true;
            else
                return false;
        }
        return false;
    }

    public async Task<bool> IsSaleOpen(string salecode)
    {
        using var form = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("salecode", salecode)
        });

        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "issaleopen") { Content = form };
        var response = await _client.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            bool ret = Convert.ToBoolean(await response.Content.ReadAsStringAsync());
            if (ret)
                return true;
            else
                return false;
        }
        return false;
    }

    public async Task<bool> RegisterBonus(string custname, string custemail, string salecode)
    {

        NetworkInterface[] nc = NetworkInterface.GetAllNetworkInterfaces();
        // The address comes from the first interface in the returned array.
        // PhysicalAddress.ToString gives uppercase hex digits with no separators, for example
        // 001122AABBCC.
        string macAddress = Convert.ToString(nc[0].GetPhysicalAddress());

        using var form = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("macAddr", macAddress),
             new KeyValuePair<string, string>("salecode", salecode),
              new KeyValuePair<string, string>("prodcode", "videobox"),
             new KeyValuePair<string, string>("custname", custname),
        new KeyValuePair<string, string>("custemail", custemail)
        });
        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "registerbonus") { Content = form };
        var response = await _client.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            bool ret = Convert.ToBoolean(await response.Content.ReadAsStringAsync());
            if (ret)
            {
                // The file is written only after the service confirms, and it stores the same
                // address that was just sent, so a later validity check posts matching values.
                CreateFile(macAddress, salecode, "videobox");
                return true;
            }
            else
                return false;
        }
        return false;

    }

    /// <summary>
    /// Builds the same folder and file path that IsHaveValidLicense reads and replaces any existing
    /// content. It returns true whenever it finishes, and I/O errors propagate as exceptions.
    /// </summary>
    public bool CreateFile(string macAddr, string saleCode, string prodCode)
    {

        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME);
        string filepath = Path.Combine(folder, Globals.APP_NAME + ".dat");
        string content = macAddr + "\n" + saleCode + "\n" + prodCode;


        string directory = Path.GetDirectoryName(filepath);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllText(filepath, content);
        return true;
    }
}
