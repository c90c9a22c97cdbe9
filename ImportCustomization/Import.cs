/*
 * Imports a customization XML file into a CRM organization through the CRM web service, then
 * publishes all customizations, driven from the command line. The constructor parses the
 * /name:value switches, checks the ones each authentication mode requires, and builds one
 * CrmService. Main then uses that service for ImportXml followed by PublishCustomizations. With AD
 * authentication the service carries Windows network credentials. With Passport authentication the
 * constructor first gets a policy from the discovery service, logs on through IDCRL for a Passport
 * ticket, and trades that ticket for a CRM ticket placed in the authentication token.
 */
using System;
using System.Net;
using System.Xml;
using System.Web.Services.Protocols;
using Microsoft.Crm.Sdk;
using Microsoft.Crm.Sdk.Proxy;
using Microsoft.Crm.Sdk.Discovery;
using MsCrmSso = Microsoft.Crm.Passport.IdCrl;
using Microsoft.Crm.Sdk.Discovery.Proxy;

namespace ImportCustomization
{
    /// <summary>
    /// Holds the parsed settings and the configured service; an instance is only usable for import
    /// after its constructor has returned with m_foundAllArgs true.
    /// </summary>
    class ImportCustomization
    {
        /// <summary>
        /// Path taken from the first argument and loaded by ImportXml.
        /// </summary>
        private string m_XmlFileName;
        private XmlDocument m_XmlDoc;
        /// <summary>
        /// Built once in the constructor and used by both ImportXml and PublishCustomizations;
        /// stays null when the authentication value is neither AD nor passport.
        /// </summary>
        private CrmService m_CrmService;

        private string m_WebServer;
        private string m_DiscoveryServer;
        private string m_Partner;
        private string m_Organization;
        private string m_DomainName;
        private string m_UserName;
        private string m_Password;
        /// <summary>
        /// Compared case-insensitively through ToLower, so /authentication:Passport and
        /// /authentication:ad are both recognized; any other value leaves the service unbuilt.
        /// </summary>
        private string m_Authentication = "AD"; //Default
        private string m_WebServiceUrl = "http://localhost/MSCRMServices/2007/CRMService.asmx";
        private bool m_ssl = false;

        /// <summary>
        /// Service identifier passed to the Passport logon call.
        /// </summary>
        private readonly Guid m_serviceId = new Guid("{DF60E2DF-88AD-4526-AE21-83D130EF0FA8}");
        /// <summary>
        /// Passed as the environment argument to Logon; can be overridden with
        /// /passportenvironment.
        /// </summary>
        private string PassportEnvironment = "INT";

        //Import [xmlfile] /webserver:[Name of crm server] /orgname:[Name of Organization] /domainname:[Name of Domain only if AD Authentication] /username:[Name of DomainName or Passport Login] /password:[Password] /authentication:[AD or passport] /discoveryserver:[Name of discovery service server] /partner:[Name of site registered at Passport]/ssl:[true or false] /passportenvironment:[Eg: INT]
        static void Main(string[] args)
        {
            //Test for valid number of arguments passed
            if (args.Length== 0 || args[0] == "/?")
            {
                // Usage is printed and the process exits with code 1 when no argument is given or
                // the first one is /?, before any parsing happens.
                Console.WriteLine("Arguments missing:");
                Console.WriteLine(" XmlConfigFile");
                Console.WriteLine(" /webserver:[Name of crm server]");
                Console.WriteLine(" /orgname:[Name of Organization]");
                Console.WriteLine(" /domainname:[Name of Domain only if AD Authentication]");
                Console.WriteLine(" /username:[Name of DomainName or Passport Login]");
                Console.WriteLine(" /password:[Password]");
                Console.WriteLine(" /authentication:[AD or passport]");
                Console.WriteLine(" /discoveryserver:[Name of discovery service server]");
                Console.WriteLine(" /partner:[Name of site registered at Passport]");
                Console.WriteLine(" /ssl:[true or false]");
                Console.WriteLine(" /passportenvironment:[Eg: INT]");
                System.Environment.Exit(1);
            }

            // The constructor may itself exit the process when required switches are missing, so
            // control only returns here with complete arguments or with an unrecognized
            // authentication mode.
            ImportCustomization importCustomization = new ImportCustomization(args);

            // False only when the authentication value matched neither ad nor passport, in which
            // case nothing is imported or published.
            if (importCustomization.m_foundAllArgs)
            {
                // ImportXml prints its errors without rethrowing, so publishing still runs after a
                // failed import.
                importCustomization.ImportXml();              
                importCustomization.PublishCustomizations();
            }
        }

        public ImportCustomization(string[] args)
        {
            bool foundweb = false;
            bool foundorg = false;
            bool founddomain = false;
            bool foundusername = false;
            bool foundpassword = false;
            // The first argument is always taken as the XML path and is not checked for a leading
            // slash; switches are read from index 1 on.
            m_XmlFileName = args[0];
            for (int i = 1; i < args.Length; i++)
            {
                // Each switch is matched with Contains rather than a prefix test, and the first
                // matching branch wins; a switch given twice keeps its last value.
                if (args[i].Contains("/webserver:"))
                {
                    // Everything after the first colon is the value, so /webserver:crm01:5555
                    // yields crm01:5555 and the service URL keeps the port.
                    m_WebServer = args[i].Substring(args[i].IndexOf(':') + 1);
                    m_WebServiceUrl = m_WebServiceUrl.Replace("localhost", m_WebServer);
                    foundweb = true;
                }
                else if (args[i].Contains("/orgname:"))
                {
                    m_Organization = args[i].Substring(args[i].IndexOf(':') + 1);
                    foundorg = true;
                }
                else if (args[i].Contains("/domainname:"))
                {
                    m_DomainName = args[i].Substring(args[i].IndexOf(':') + 1);
                    founddomain = true;
                }
                else if (args[i].Contains("/username:"))
                {
                    m_UserName = args[i].Substring(args[i].IndexOf(':') + 1);
                    foundusername = true;
                }
                else if (args[i].Contains("/password:"))
                {
                    m_Password = args[i].Substring(args[i].IndexOf(':') + 1);
                    foundpassword = true;
                }
                else if (args[i].Contains("/authentication:"))
                {
                    m_Authentication = args[i].Substring(args[i].IndexOf(':') + 1);
                }
                else if (args[i].Contains("/discoveryserver:"))
                {
                    m_DiscoveryServer = args[i].Substring(args[i].IndexOf(':') + 1);
                }
                else if (args[i].Contains("/partner:"))
                {
                    m_Partner = args[i].Substring(args[i].IndexOf(':') + 1);
                }
                else if (args[i].Contains("/passportenvironment:"))
                {
                    PassportEnvironment = args[i].Substring(args[i].IndexOf(':') + 1);
                }
                else if (args[i].Contains("/ssl:"))
                {
                    // bool.Parse accepts true or false in any letter case and throws
                    // FormatException on other text, which is not caught here.
                    m_ssl = bool.Parse(args[i].Substring(args[i].IndexOf(':') + 1));
                    if (m_ssl == true)
                    {
                        m_WebServiceUrl = m_WebServiceUrl.Replace("http://", "https://");
                    }
                }
            }

            // AD mode additionally requires /domainname; /authentication, /discoveryserver and
            // /partner are optional in both modes.
            if (m_Authentication.ToLower().Equals("ad"))
            {
                if (foundweb && (foundorg) && (founddomain) && (foundusername) && (foundpassword))
                {
                    m_foundAllArgs = true;
                }
                else
                {
                    Console.WriteLine("Arguments missing:");
                    Console.WriteLine("1. XmlConfigFile");
                    Console.WriteLine("2. /webserver:[Name of crm server]");
                    Console.WriteLine("3. /orgname: [Name of Organization]");
                    Console.WriteLine("4. /domainname: [Name of Domain]");
                    Console.WriteLine("5. /username: [Name of User]");
                    Console.WriteLine("6. /password: [Password]");
                    Console.WriteLine("7. /authentication: [AD or passport]");
                    Console.WriteLine("8. /discoveryserver:[Name of discoveryservice server, defaults to webserver if missing]");

                    System.Environment.Exit(1);
                }

            }
            else if (m_Authentication.ToLower().Equals("passport"))
            {
                    // Passport mode needs the same switches as AD except the domain.
                    if (foundweb && (foundorg) && (foundusername) && (foundpassword))
                    {
                        m_foundAllArgs = true;
                    }
                    else
                    {
                        Console.WriteLine("Arguments missing:");
                        Console.WriteLine("1. XmlConfigFile");
                        Console.WriteLine("2. /webserver:[Name of crm server]");
                        Console.WriteLine("3. /orgname: [Name of Organization]");
                        Console.WriteLine("4. /username: [Name of User]");
                        Console.WriteLine("5. /password: [Password]");
                        Console.WriteLine("6. /authentication: [AD or passport]");
                        Console.WriteLine("7. /discoveryserver:[Name of discoveryservice server defaults to webserver]");
                        Console.WriteLine("8. /partner:[Name of partner site registered at passport defaults to webserver]");
                    
                        System.Environment.Exit(1);
                    }            
            }

            // Defaults are applied after validation, so a missing /discoveryserver or /partner
            // falls back to the web server name, e.g. crm01.
            if (m_DiscoveryServer == null)
            {
                m_DiscoveryServer = m_WebServer;
            }

            if (m_Partner == null)
            {
                m_Partner = m_WebServer;
            }

            if (m_Authentication.ToLower().Equals("ad"))
            {
                //Create the service object
                NetworkCredential netcrd = new NetworkCredential(m_UserName, m_Password, m_DomainName);
                // AD path: the Windows credentials are set on the proxy itself, and the token only
                // names the organization.
                m_CrmService = new CrmService();
                m_CrmService.Credentials = netcrd;
                m_CrmService.UnsafeAuthenticatedConnectionSharing = true;
                m_CrmService.ConnectionGroupName = m_DomainName + "\\" + m_UserName;
                m_CrmService.Url = m_WebServiceUrl;

                CrmAuthenticationToken token = new CrmAuthenticationToken();
                token.OrganizationName = m_Organization;
                token.AuthenticationType = 0;
                m_CrmService.CrmAuthenticationTokenValue = token;
                // Timeout is in milliseconds, so 1000000 allows about 16.7 minutes per call.
                m_CrmService.Timeout = 1000000;

            }
            else if (m_Authentication.ToLower().Equals("passport"))
            {
                // Passport path: RetrievePolicy runs first as an argument to GetPassportTicket,
                // then the Passport ticket is exchanged for a CRM ticket through a separate
                // discovery service instance.
                string crmTicket = "";
                try
                {
                    CrmDiscoveryService disco = CreateDiscoveryService();
                    RetrieveCrmTicketRequest ticketRequest = new RetrieveCrmTicketRequest();
                    ticketRequest.OrganizationName = m_Organization;
                    ticketRequest.PassportTicket = GetPassportTicket(RetrievePolicy(),
                        m_UserName, m_Password, m_Partner);

                    RetrieveCrmTicketResponse ticketResponse =
                        (RetrieveCrmTicketResponse)disco.Execute(ticketRequest);

                    crmTicket = ticketResponse.CrmTicket;
                   
                }
                catch (Exception e)
                {
                    // A failure anywhere in the ticket chain is printed and ends the process with
                    // code 1, so the service is never built with an empty ticket.
                    System.Console.WriteLine(e.ToString());
                    System.Environment.Exit(1);
                }

                m_CrmService = new CrmService();
                m_CrmService.Url = m_WebServiceUrl;
                CrmAuthenticationToken token = new CrmAuthenticationToken();
                token.OrganizationName = m_Organization;
                token.AuthenticationType = 1;
                // No network credentials are set here; the CRM ticket in the token is what
                // authenticates each call.
                token.CrmTicket = crmTicket;
                m_CrmService.CrmAuthenticationTokenValue = token;
                m_CrmService.Timeout = 1000000;
            }
        }

        /// <summary>
        /// Set only by the constructor's validation and read by Main to decide whether to import.
        /// </summary>
        private bool m_foundAllArgs = false;

        public CrmDiscoveryService CreateDiscoveryService()
        {
            CrmDiscoveryService disco = new CrmDiscoveryService();
            string webaddress;

            // Only an empty web server name falls back to localhost; otherwise the discovery
            // server, already defaulted to the web server by the constructor, is used.
            if (m_WebServer == "")
            {
                webaddress = "http://localhost";
            }
            else
            {
                webaddress = "http://"+m_DiscoveryServer;                 
            }
            // The first part of this is "/MSCRMServices"; the URL is the location
            // of the Discovery Service Proxy, 2007, and the deploymentType for the server.
            disco.Url = String.Format("{0}/MSCRMServices/2007/{1}/CrmDiscoveryService.asmx", webaddress, "Passport");

            // Same scheme swap as the CRM service URL, driven by the same /ssl flag.
            if (m_ssl == true)
            { disco.Url = disco.Url.Replace("http://", "https://"); }



            return disco;
        }

        //Refactored Create Discovery and get CRMTicket methods splitting into future methods for future reuse of discovery service
        //and splitting get passport ticket into two methods for policy retrieval being performed seperately
        public string GetPassportTicket(string policy,string userName, string password, string passportSiteDomain)
        {
            //Get User's IDCRL credentials
            using (MsCrmSso.LogonManager logonManager = new MsCrmSso.LogonManager())
            {
                // Logon receives the service id, credentials, partner site, policy and
                // environment; the using block disposes the LogonManager whether it returns a
                // ticket or throws.
                try
                {
                    // Progress is written to the console before the call; the user name is printed
                    // but the password is not.
                    Console.WriteLine("Policy : " + policy);
                    Console.WriteLine("UserName: " + userName);
                    Console.WriteLine("passportSiteDomain: " + passportSiteDomain);
                    Console.WriteLine("Service Id: " + m_serviceId);
                    Console.WriteLine("Calling Passport Logon now...");
                    string passportTicket = logonManager.Logon(m_serviceId,
                        userName, password, passportSiteDomain, policy, PassportEnvironment);
                    Console.WriteLine("Passport Ticket returned.");
                    return passportTicket;
                }
                catch (Exception e)
                {
                    // The error is logged and rethrown, so the constructor's catch decides to end
                    // the process.
                    Console.WriteLine("IDCRL Exception: " + e.ToString());
                    throw e;
                }
            }
        }

        /// <summary>
        /// Asks the discovery service for the Passport policy and does not throw: an empty policy
        /// or any exception yields the fixed value NFS_2HR_0_COMPACT, with a console message.
        /// </summary>
        public string RetrievePolicy()
        {
            try
            {
                CrmDiscoveryService disco = CreateDiscoveryService();
                RetrievePolicyRequest preq = new RetrievePolicyRequest();
                RetrievePolicyResponse policyResponse = (RetrievePolicyResponse)disco.Execute(preq);
                if (policyResponse.Policy != "")
                {
                    return policyResponse.Policy;
                }
                else
                {
                    Console.WriteLine("Error when getting Retrieve Policy: PolicyResponse.Policy is empty, sending default - NFS_2HR_0_COMPACT");
                    return "NFS_2HR_0_COMPACT";
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception when calling Discovery Service: " + e.ToString());
                System.Console.WriteLine("Defaulting to return NFS_2HR_0_COMPACT");
                return "NFS_2HR_0_COMPACT";                
            }
        }
        
        /// <summary>
        /// Loads the whole file into an XmlDocument, so malformed XML fails before any request is
        /// sent, and submits its OuterXml as one import-all request.
        /// </summary>
        public void ImportXml()
        {
            try
            {
                m_XmlDoc = new XmlDocument();

                m_XmlDoc.Load(m_XmlFileName);

                ImportAllXmlRequest request = new ImportAllXmlRequest();
                request.CustomizationXml = m_XmlDoc.OuterXml;
                // The response is not inspected; reaching the next line means the server accepted
                // the import.
                ImportAllXmlResponse response = (ImportAllXmlResponse)m_CrmService.Execute(request);
            
                System.Console.WriteLine("The Custom Entity has been imported");
            }
            catch (SoapException se)
            {
                // SOAP faults print their Detail node, which carries the server's error, and other
                // exceptions print in full; neither is rethrown.
                System.Console.WriteLine("Soap Exception: " + se.Detail);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
           

        }

        public void PublishCustomizations()
        {
            // Publishes every customization in the organization in one request, not only those
            // from the imported file.
            PublishAllXmlRequest request = new PublishAllXmlRequest();
            try
            {
                 PublishAllXmlResponse response = (PublishAllXmlResponse)m_CrmService.Execute(request);
                 System.Console.WriteLine("Published all custom entities");
            }
            catch (SoapException se)
            {
                // Only SOAP faults are caught here; any other exception propagates out of Main.
                System.Console.WriteLine(se.ToString());

            }
        }
    }
}
