using System;
using System.Xml;
using System.Reflection;

namespace dbPopulator
{
	public class RFData
	{
		string m_filtername;
		string m_filtervalue;
		XmlNode m_replacementNode;
		string m_pre;
		string m_post;
		string m_current;
		MemberInfo m_methodInfo;
		string[] m_functionParams;
		XmlNode m_root;

		public XmlNode ReplacementNode{
			get{return m_replacementNode;}
			set{m_replacementNode = value;}
		}
		public string PreString{
			get{return m_pre;}
			set{m_pre = value;}
		}
		public string PostString{
			get{return m_post;}
			set{m_post = value;}
		}

		public RFData()
		{
			// init func params
			m_functionParams = null;
		}

		/// <summary>
		/// determines the pre-, method and post-string to replace a single text node with.
		/// </summary>
		/// <param name="replaceNode">Node to take the command string from. (and that'll be 
		/// replaced afterwards)</param>
		public void CreateData(XmlNode replaceNode){
			string inText = replaceNode.InnerText;

			string[] parts = inText.Split('+');
			// With four or more '+' parts no case matches, and m_current keeps its value from an
			// earlier call.
			switch (parts.Length){
				case 1: // only have one method (or pre/post string)
					m_pre = "";
					m_post = "";
					m_current = parts[0];
					m_replacementNode = replaceNode;
					break;
				case 2:
					// If the first part holds the command, it runs first and the second part is
					// appended after it. Otherwise the first part is text placed before it.
					if (parts[0].IndexOf("replace") < 0){ // have only post-method string
						m_pre = parts[0];
						m_current = parts[1];
						m_post = "";
					}
					else { // have only pre-method string
						m_pre = "";
						m_current = parts[0];
						m_post = parts[1];
					}
					m_replacementNode = replaceNode;
					break;
				case 3:
					// have all three
					m_pre = parts[0];
					m_current = parts[1];
					m_post = parts[2];
					m_replacementNode = replaceNode;
					break;
			}

			// "replace(Name,a,b)" splits into "replace", "Name,a,b" and an empty string, so index
			// 1 holds the argument list and its first entry is the method name.
			string[] methodParts = m_current.Split('(', ')');
			string[] paramParts = methodParts[1].Split(',');
			string strMethodName = paramParts[0];
			m_functionParams = new string[paramParts.Length - 1];
			Type[] paramTypes = new Type[paramParts.Length-1];
			for (int i = 1; i < paramParts.Length; ++i){
				m_functionParams[i-1] = paramParts[i];
				paramTypes[i-1] = typeof(string); // assume all are strings for now
			}

			Type typeRFunctions = typeof(ReplacementFunctions);
			// Only public methods whose parameters are all strings match. If none is found,
			// m_methodInfo is null and Replace ends in its catch block.
			m_methodInfo = typeRFunctions.GetMethod(strMethodName, paramTypes);
		}

		/// <summary>
		/// Make the replacement. *** HAVE TO CALL CreateData FIRST!******
		/// </summary>
		/// <param name="rFuncs">(static functions object)</param>
		public void Replace(ReplacementFunctions rFuncs){

			// if filtername not empty, (ie, we are using a filtered function)
			if (m_filtername != null && m_filtername != ""){
				// parse filtername into it's root and filter params
				string[] filterParams = m_filtername.Split('.');

				// get value from xml that will filter the random gen
				XmlNode fieldsNode = m_root.SelectSingleNode("//"+filterParams[0]);
				// If no node matches, m_filtervalue keeps its previous value, which is null on
				// first use.
				if (fieldsNode!=null){
					m_filtervalue = fieldsNode.InnerText;
				}
				m_functionParams[m_functionParams.Length-1] = m_filtervalue;
			}

			// use reflection to get a string version of the specified function in ReplacementFunctions
			Type typeRFunctions = typeof(ReplacementFunctions);
			string outReplace;

			try{
				// The invoked method must return a string, or the cast throws and the catch
				// handles it.
				outReplace = m_pre + (string)typeRFunctions.InvokeMember(m_methodInfo.Name, BindingFlags.Instance | BindingFlags.Public | 
					BindingFlags.InvokeMethod | BindingFlags.DeclaredOnly | BindingFlags.NonPublic, 
					null, rFuncs, m_functionParams) + m_post;
				m_replacementNode.Value = outReplace;
			}
			catch(Exception e){
				FileWriter.Instance.WriteToFile(string.Format("{0}\r\n{1}",e.Message,e.StackTrace));
                // After a failure, the node's value is cleared and the exception is logged.
                m_replacementNode.Value = null;
			}
		}

		/// <summary>
		/// determines the pre-, method and post-string to replace a single text node with.
		/// </summary>
		/// <param name="replaceNode">Node to take the command string from. (and that'll be 
		/// replaced afterwards)</param>
		/// <param name="root">root node of document</param>
		public void CreateDataFiltered(XmlNode replaceNode, XmlNode root){
			// store the 'root' node
			m_root = root;

			string inText = replaceNode.InnerText;
			string[] parts = inText.Split('+');
			switch (parts.Length){
				case 1: // only have one method (or pre/post string)
					m_pre = "";
					m_post = "";
					m_current = parts[0];
					m_replacementNode = replaceNode;
					break;
				case 2:
					if (parts[0].IndexOf("repfiltered") < 0){ // have only post-method string
						m_pre = parts[0];
						m_current = parts[1];
						m_post = "";
					}
					else { // have only pre-method string
						m_pre = "";
						m_current = parts[0];
						m_post = parts[1];
					}
					m_replacementNode = replaceNode;
					break;
				case 3:
					// have all three
					m_pre = parts[0];
					m_current = parts[1];
					m_post = parts[2];
					m_replacementNode = replaceNode;
					break;
			}

			string[] methodParts = m_current.Split('(', ')');
			string[] paramParts = methodParts[1].Split(',');
			m_filtername = paramParts[0];
			string strMethodName = paramParts[1];
			// The array has one slot more than the remaining arguments. For
			// "repfiltered(City.x,Pick,a)" it holds "a" and a last slot that Replace fills with
			// the filter value.
			m_functionParams = new string[paramParts.Length - 1];
			Type[] paramTypes = new Type[paramParts.Length-1];
			for (int i = 2; i < paramParts.Length; ++i){
				m_functionParams[i-2] = paramParts[i];
				paramTypes[i-2] = typeof(string); // assume all are strings for now
			}
			// the last param type is the one for the filter
			paramTypes[m_functionParams.Length-1] = typeof(string);

			Type typeRFunctions = typeof(ReplacementFunctions);
			m_methodInfo = typeRFunctions.GetMethod(strMethodName, paramTypes);
		}
	}
}
