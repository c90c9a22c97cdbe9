/*
 * Checks the data-file loader end to end. Each test writes a dbpopulator data file, runs
 * dbPopulator.exe on it in its own folder, then inspects the Contoso organization file and the
 * dbPopulator.log left there. Records sit directly under the organization root with an id
 * attribute, and lookup fields hold the target's id as text, so most checks are XPath queries
 * matching a field's text to a record's @id. A new organization already holds a root business
 * unit, its System Administrator role and the connecting user, so queries pick data-file records
 * by position or by a field those lack.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace CrmTools.Tests
{
    public class DbPopulatorTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a new empty folder and a
        /// new organization file.
        /// </summary>
        private readonly ProgramRun m_run = new ProgramRun();

        /// <summary>
        /// Wraps the given entity elements in a data file that names Contoso and the connection,
        /// runs the loader on it, and fails the test unless the exit code is 0.
        /// </summary>
        private XmlElement Populate(string entities)
        {
            // Write returns the bare file name, which the program resolves against the run folder
            // it is started in.
            m_run.Start("dbPopulator.exe", m_run.Write("data.xml", "<dbpopulator webserver='localhost' organization='Contoso' domain='CONTOSO' username='admin' password='secret'>" + entities + "</dbpopulator>"));
            Assert.Equal(0, m_run.ExitCode);
            return m_run.Organization("Contoso").DocumentElement;
        }

        [Fact]
        public void ShippedDataFileCreatesEveryTemplatesRecords()
        {
            // The shipped data file is passed by full path, in quotes in case the path has spaces;
            // the exit code is not checked here.
            m_run.Start("dbPopulator.exe", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml") + "\"");
            XmlElement organization = m_run.Organization("Contoso").DocumentElement;
            // systemuser[firstname] skips the connecting user, which is stored with only a domain
            // name, business unit and organization.
            foreach (string entity in new[] { "account", "annotation", "appointment", "businessunit", "campaign", "campaignactivity", "campaignactivityitem", "campaignitem",
                "campaignresponse", "competitor", "constraintbasedgroup", "contact", "customeraddress", "discount", "discounttype", "incident", "systemuser[firstname]" })
            {
                Assert.NotNull(organization.SelectSingleNode(entity));
            }
            Assert.Equal(3, organization.SelectNodes("account").Count);
            // Any text still containing replace( means an expression was stored unexpanded.
            Assert.DoesNotContain("replace(", organization.OuterXml);
            // int.Parse throws on non-numeric text, which fails Assert.All.
            Assert.All(organization.SelectNodes("account/numberofemployees").Cast<XmlNode>(), node => int.Parse(node.InnerText));
            Assert.All(organization.SelectNodes("account/creditonhold").Cast<XmlNode>(), node => Assert.Equal("false", node.InnerText));
            foreach (XmlNode parentField in organization.SelectNodes("contact/parentcustomerid|discount/discounttypeid|campaignactivity/regardingobjectid|campaignitem/campaignid|systemuser[firstname]/businessunitid"))
            {
                // Each parent field must hold the id of some record in the organization, so no
                // child points at a missing parent.
                Assert.NotNull(organization.SelectSingleNode("*[@id='" + parentField.InnerText + "']"));
            }
            Assert.DoesNotContain("Soap", m_run.Read("dbPopulator.log"));
        }

        [Fact]
        public void ReplaceKeepsTextAroundItAndRepfilteredReadsAnotherField()
        {
            XmlElement organization = Populate("<account><name>Acme + replace(getnextnumber) + Ltd</name><address1_postalcode>12345</address1_postalcode>" +
                "<numberofemployees>repfiltered(address1_postalcode,randomnumber,12345)</numberofemployees></account>");
            // The expression and its surrounding " + " joiners collapse to the number: "Acme +
            // replace(getnextnumber) + Ltd" becomes "Acme 1 Ltd", 1 being the first number in a
            // fresh run.
            Assert.Equal("Acme 1 Ltd", organization.SelectSingleNode("account/name").InnerText);
            // repfiltered takes its value from another field of the same record, here
            // address1_postalcode, so the employee count is 12345.
            Assert.Equal("12345", organization.SelectSingleNode("account/numberofemployees").InnerText);
        }

        [Fact]
        public void FieldTheEntityDoesNotHaveIsLoggedAndSkipped()
        {
            XmlElement organization = Populate("<account><colour>red</colour></account>");
            Assert.Contains("account has no field colour", m_run.Read("dbPopulator.log"));
            // The unknown field is dropped, and the account is still created with a name although
            // the data gives none.
            Assert.NotNull(organization.SelectSingleNode("account/name"));
        }

        [Fact]
        public void ChildOfAParentThatWasNotCreatedHasItsParentFieldEmpty()
        {
            // The random ownerid matches no record, so storing the account fails with the "no
            // record has the id" fault, and the nested contact has no parent to point to.
            XmlElement organization = Populate("<account><ownerid>" + Guid.NewGuid() + "</ownerid><contact parent='parentcustomerid' /></account>");
            Assert.Null(organization.SelectSingleNode("account"));
            Assert.Contains("ownerid: no record has the id", m_run.Read("dbPopulator.log"));
            // The contact is still created, with a last name filled in although the data gives
            // none.
            Assert.NotNull(organization.SelectSingleNode("contact/lastname"));
            Assert.Null(organization.SelectSingleNode("contact/parentcustomerid"));
        }
    
        [Fact]
        public void CampaignItemsAreAddedOnce()
        {
            string item = Guid.NewGuid().ToString();
            // count='2' asks for two identical items, but a campaign takes each item once and logs
            // the repeat. The second campaign and the last campaignactivity carry an ownerid
            // naming no record, so creating them fails; each kind of item still ends up stored
            // once.
            XmlElement organization = Populate("<campaign><campaignitem count='2' parent='campaignid'><entityid>" + item + "</entityid><entityname>account</entityname></campaignitem>" +
                "<campaignactivity parent='regardingobjectid'><campaignactivityitem count='2' parent='campaignactivityid'><itemid>" + item + "</itemid><entityname>contact</entityname>" +
                "</campaignactivityitem></campaignactivity></campaign>" +
                "<campaign><ownerid>" + item + "</ownerid><campaignitem parent='campaignid'><entityid>" + item + "</entityid><entityname>account</entityname></campaignitem></campaign>" +
                "<campaignactivity><ownerid>" + item + "</ownerid><campaignactivityitem parent='campaignactivityid'><itemid>" + item + "</itemid><entityname>contact</entityname></campaignactivityitem></campaignactivity>");
            Assert.Equal(organization.SelectSingleNode("campaign/@id").Value, organization.SelectSingleNode("campaignitem[entityid='" + item + "']/campaignid").InnerText);
            Assert.Equal(organization.SelectSingleNode("campaignactivity/@id").Value, organization.SelectSingleNode("campaignactivityitem[itemid='" + item + "']/campaignactivityid").InnerText);
            Assert.Equal(1, organization.SelectNodes("campaignitem").Count);
            Assert.Equal(1, organization.SelectNodes("campaignactivityitem").Count);
            Assert.Contains("campaignitem {" + item + "} is already in campaign {", m_run.Read("dbPopulator.log"));
            Assert.Contains("campaignactivityitem {" + item + "} is already in campaignactivity {", m_run.Read("dbPopulator.log"));
            Assert.Contains("Unable to create crm entity", m_run.Read("dbPopulator.log"));
        }

        [Fact]
        public void AppointmentsAreCancelledAndCompleted()
        {
            XmlElement organization = Populate("<appointment><subject>first</subject><statecode>cancel</statecode></appointment>" +
                "<appointment><subject>second</subject><statecode>complete</statecode></appointment>");
            // The data's "cancel" and "complete" end as the state names Canceled and Completed.
            Assert.Equal("Canceled", organization.SelectSingleNode("appointment[subject='first']/statecode").InnerText);
            Assert.Equal("Completed", organization.SelectSingleNode("appointment[subject='second']/statecode").InnerText);
        }

        [Fact]
        public void SystemUsersUnderANewBusinessUnitGetRoleLanguagePropertiesAndPrincipal()
        {
            // anna has a role, a language, two properties and a PUID; ben is a passport user with
            // no PUID.
            XmlElement organization = Populate("<businessunit><systemuser parent='businessunitid'><domainname>CONTOSO\\anna</domainname><role>System Administrator</role>" +
                "<uilanguageid>1031</uilanguageid><property type='string' name='new_badge' value='B-7' /><property type='boolean' name='isdisabled' value='false' />" +
                "<passportuser>true</passportuser><PUID>0003BFFD</PUID></systemuser>" +
                "<systemuser parent='businessunitid'><domainname>CONTOSO\\ben</domainname><passportuser>true</passportuser></systemuser></businessunit>");
            XmlElement anna = (XmlElement)organization.SelectSingleNode("systemuser[domainname='CONTOSO\\anna']");
            // businessunit[1] is the root unit made with the organization, so [2] is the unit from
            // the data file.
            string unitId = organization.SelectSingleNode("businessunit[2]/@id").Value;
            // A new unit gets copies of its parent's roles, so it has its own System Administrator
            // role, and anna's role must be that copy, not the root unit's.
            Assert.Equal(anna["roleid"].InnerText, organization.SelectSingleNode("role[name='System Administrator'][businessunitid='" + unitId + "']/@id").Value);
            // The language setting is stored in a usersettings child, not as a field of the user.
            Assert.Equal("1031", anna.SelectSingleNode("usersettings/uilanguageid").InnerText);
            Assert.Equal("B-7", anna["new_badge"].InnerText);
            // Properties become fields named by their name attribute, holding their value as text.
            Assert.Equal("false", anna["isdisabled"].InnerText);

            XmlDocument config = new XmlDocument();
            // Read returns "" for a missing file, so LoadXml then throws and the test fails.
            config.LoadXml(m_run.Read("MSCRM_CONFIG.xml"));
            // A passport user with a PUID gets authinfo "P:" followed by the PUID, here
            // P:0003BFFD.
            Assert.Equal("P:0003BFFD", config.SelectSingleNode("//principal[@systemuserid='" + anna.GetAttribute("id") + "']/@authinfo").Value);
            string benId = organization.SelectSingleNode("systemuser[domainname='CONTOSO\\ben']/@id").Value;
            // Without a PUID the principal gets a Windows SID form starting W:S-1-5-21-.
            Assert.StartsWith("W:S-1-5-21-", config.SelectSingleNode("//principal[@systemuserid='" + benId + "']/@authinfo").Value);
            Assert.Equal(organization.GetAttribute("id"), config.SelectSingleNode("//principal[@systemuserid='" + benId + "']/@organizationid").Value);
        }

        [Fact]
        public void RoleTheUnitDoesNotHaveIsLogged()
        {
            XmlElement organization = Populate("<businessunit><systemuser parent='businessunitid'><domainname>CONTOSO\\carl</domainname><role>Auditor</role></systemuser></businessunit>");
            // Auditor is not among the roles the new unit has, so the lookup is logged and the
            // user is created without a roleid.
            Assert.Contains("No role could be found", m_run.Read("dbPopulator.log"));
            XmlNode carl = organization.SelectSingleNode("systemuser[domainname='CONTOSO\\carl']");
            Assert.NotNull(carl);
            Assert.Null(carl["roleid"]);
        }
    }
}
