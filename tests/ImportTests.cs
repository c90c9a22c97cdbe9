/*
 * Runs Import.exe against the Contoso organization with a one-entity customization file and checks
 * its console output, exit code and the organization file. A successful run must both store the
 * customization and mark it published; missing arguments must stop before any organization file is
 * written, and a file that is no customization must leave the organization without customizations.
 */
using Xunit;

namespace CrmTools.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Lacks /password so tests can add it or leave it out.
        /// </summary>
        private const string AdArgs = "/webserver:localhost /orgname:Contoso /domainname:CONTOSO /username:admin";
        private readonly ProgramRun m_run = new ProgramRun();
        private readonly string m_custom;

        public ImportTests()
        {
            m_custom = m_run.Write("custom.xml", "<ImportExportXml><Entities><Entity><Name>new_widget</Name></Entity></Entities></ImportExportXml>");
        }

        /// <summary>
        /// Published means the customizations element has published="true" and the new_widget
        /// entity is stored under it.
        /// </summary>
        private void AssertPublished()
        {
            Assert.Equal("true", m_run.Organization("Contoso").SelectSingleNode("/organization/customizations/@published").Value);
            Assert.NotNull(m_run.Organization("Contoso").SelectSingleNode("//ImportExportXml/Entities/Entity[Name='new_widget']"));
        }

        [Fact]
        public void NoArgumentsOrHelpListsTheArguments()
        {
            // With no arguments the program prints usage and exits with 1; /? prints it too,
            // including the passport arguments.
            Assert.Contains("/webserver:", m_run.Start("Import.exe"));
            Assert.Equal(1, m_run.ExitCode);
            Assert.Contains("/passportenvironment:", m_run.Start("Import.exe", "/?"));
            Assert.Equal(1, m_run.ExitCode);
        }

        [Fact]
        public void ActiveDirectoryImportsAndPublishes()
        {
            string output = m_run.Start("Import.exe", m_custom, AdArgs, "/password:secret");
            Assert.Contains("The Custom Entity has been imported", output);
            Assert.Contains("Published all custom entities", output);
            AssertPublished();
        }

        [Fact]
        public void PassportSignsInThenImportsAndPublishes()
        {
            // Passport needs the discovery server, partner and environment besides the user's
            // sign-in name.
            string output = m_run.Start("Import.exe", m_custom, "/webserver:localhost /orgname:Contoso /username:admin@live.com /password:secret",
                "/authentication:passport /discoveryserver:localhost /partner:crm.contoso.com /passportenvironment:INT");
            Assert.Contains("Passport Ticket returned.", output);
            Assert.Contains("The Custom Entity has been imported", output);
            AssertPublished();
        }

        [Fact]
        public void MissingPasswordListsTheArguments()
        {
            Assert.Contains("Arguments missing:", m_run.Start("Import.exe", m_custom, AdArgs));
            Assert.Equal(1, m_run.ExitCode);
            // Read returns "" for a missing file, so this asserts that no organization file was
            // written.
            Assert.Equal("", m_run.Read("Contoso.xml"));
        }

        [Fact]
        public void FileThatIsNoCustomizationIsRefused()
        {
            string output = m_run.Start("Import.exe", m_run.Write("bad.xml", "<Entities/>"), AdArgs, "/password:secret");
            Assert.Contains("Soap Exception", output);
            Assert.DoesNotContain("The Custom Entity has been imported", output);
            // The organization file exists here but must hold no customizations element.
            Assert.Null(m_run.Organization("Contoso").SelectSingleNode("//customizations"));
        }
    }
}
