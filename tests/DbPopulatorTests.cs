using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace CrmTools.Tests
{
    public class DbPopulatorTests
    {
        private readonly ProgramRun m_run = new ProgramRun();

        private XmlElement Populate(string entities)
        {
            m_run.Start("dbPopulator.exe", m_run.Write("data.xml", "<dbpopulator webserver='localhost' organization='Contoso' domain='CONTOSO' username='admin' password='secret'>" + entities + "</dbpopulator>"));
            Assert.Equal(0, m_run.ExitCode);
            return m_run.Organization("Contoso").DocumentElement;
        }

        [Fact]
        public void ShippedDataFileCreatesEveryTemplatesRecords()
        {
            m_run.Start("dbPopulator.exe", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml") + "\"");
            XmlElement organization = m_run.Organization("Contoso").DocumentElement;
            foreach (string entity in new[] { "account", "annotation", "appointment", "businessunit", "campaign", "campaignactivity", "campaignresponse",
                "competitor", "constraintbasedgroup", "contact", "customeraddress", "discount", "discounttype", "incident", "systemuser" })
            {
                Assert.NotNull(organization.SelectSingleNode(entity + "/name|" + entity + "/subject|" + entity + "/title|" + entity + "/firstname|" + entity + "/percentage"));
            }
            Assert.Equal(3, organization.SelectNodes("account").Count);
            Assert.DoesNotContain("replace(", organization.OuterXml);
            Assert.All(organization.SelectNodes("account/numberofemployees").Cast<XmlNode>(), node => int.Parse(node.InnerText));
            Assert.All(organization.SelectNodes("account/creditonhold").Cast<XmlNode>(), node => Assert.Equal("false", node.InnerText));
            foreach (XmlNode parentField in organization.SelectNodes("contact/parentcustomerid|discount/discounttypeid|campaignactivity/regardingobjectid|systemuser[firstname]/businessunitid"))
            {
                Assert.NotNull(organization.SelectSingleNode("*[@id='" + parentField.InnerText + "']"));
            }
            Assert.Equal("", m_run.Read("dbPopulator.log"));
        }

        [Fact]
        public void ReplaceKeepsTextAroundItAndRepfilteredReadsAnotherField()
        {
            XmlElement organization = Populate("<account><name>Acme + replace(getnextnumber) + Ltd</name><address1_postalcode>12345</address1_postalcode>" +
                "<numberofemployees>repfiltered(address1_postalcode,randomnumber,12345)</numberofemployees></account>");
            Assert.Equal("Acme 1 Ltd", organization.SelectSingleNode("account/name").InnerText);
            Assert.Equal("12345", organization.SelectSingleNode("account/numberofemployees").InnerText);
        }

        [Fact]
        public void FieldTheEntityDoesNotHaveIsLoggedAndSkipped()
        {
            XmlElement organization = Populate("<account><colour>red</colour></account>");
            Assert.Contains("account has no field colour", m_run.Read("dbPopulator.log"));
            Assert.NotNull(organization.SelectSingleNode("account/name"));
        }

        [Fact]
        public void ChildOfAParentThatWasNotCreatedHasItsParentFieldEmpty()
        {
            XmlElement organization = Populate("<account><ownerid>" + Guid.NewGuid() + "</ownerid><contact parent='parentcustomerid' /></account>");
            Assert.Null(organization.SelectSingleNode("account"));
            Assert.Contains("ownerid: no record has the id", m_run.Read("dbPopulator.log"));
            Assert.NotNull(organization.SelectSingleNode("contact/lastname"));
            Assert.Null(organization.SelectSingleNode("contact/parentcustomerid"));
        }
    }
}
