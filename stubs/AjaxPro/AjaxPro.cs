// Stand-in for the AjaxPro library, written for this project from its callers: RegisterTypeForAjax puts a
// client script on the page that gives the page's JavaScript an object named after the type, with one function
// per [AjaxMethod] method; a call posts its arguments as JSON to ajaxpro/<type>,<assembly>.ashx, where
// AjaxHandlerFactory (registered in web.config) runs the method on a new instance of the type with the caller's
// session, as the attribute asks, and answers {"value": result, "error": message} as JSON.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.UI;

namespace AjaxPro
{
	public enum HttpSessionStateRequirement { Read, ReadWrite }

	[AttributeUsage(AttributeTargets.Method)]
	public class AjaxMethodAttribute : Attribute
	{
		public AjaxMethodAttribute(HttpSessionStateRequirement requirement)
		{
			Requirement = requirement;
		}

		public HttpSessionStateRequirement Requirement { get; private set; }
	}

	public class Utility
	{
		private const string Core =
			"var AjaxPro = { invoke: function(url, method, args) {" +
			" var x = new XMLHttpRequest(); x.open('POST', url, false);" +
			" x.setRequestHeader('Content-Type', 'application/json; charset=utf-8'); x.setRequestHeader('X-AjaxPro-Method', method);" +
			" x.send(JSON.stringify(args)); return JSON.parse(x.responseText); } };\n";

		public static void RegisterTypeForAjax(Type type)
		{
			Page page = (Page)HttpContext.Current.Handler;
			string url = page.ResolveUrl("~/ajaxpro/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx");
			StringBuilder js = new StringBuilder("var " + type.Name + " = {");
			foreach (MethodInfo method in type.GetMethods())
			{
				if (method.GetCustomAttributes(typeof(AjaxMethodAttribute), true).Length == 0)
					continue;
				string args = "";
				foreach (ParameterInfo p in method.GetParameters())
					args += (args == "" ? "" : ", ") + p.Name;
				// The generated call is always synchronous and returns the parsed {value, error}
				// object; AjaxPro's proxies also take a trailing callback for an asynchronous
				// call, which these functions do not accept.
				js.Append("\n " + method.Name + ": function(" + args + ") { return AjaxPro.invoke('" + url + "', '" + method.Name + "', [" + args + "]); },");
			}
			js.Append("\n};\n");
			page.ClientScript.RegisterClientScriptBlock(typeof(Utility), "AjaxPro", Core, true);
			page.ClientScript.RegisterClientScriptBlock(typeof(Utility), type.FullName, js.ToString(), true);
		}
	}

	public class AjaxHandlerFactory : IHttpHandlerFactory
	{
		public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
		{
			Type type = Type.GetType(Path.GetFileNameWithoutExtension(url), true);
			MethodInfo method = type.GetMethod(context.Request.Headers["X-AjaxPro-Method"] ?? "");
			object[] attrs = method == null ? new object[0] : method.GetCustomAttributes(typeof(AjaxMethodAttribute), true);
			if (attrs.Length == 0)
				throw new HttpException(404, "No AjaxMethod of that name");
			if (((AjaxMethodAttribute)attrs[0]).Requirement == HttpSessionStateRequirement.ReadWrite)
				return new ReadWriteHandler(type, method);
			return new ReadOnlyHandler(type, method);
		}

		public void ReleaseHandler(IHttpHandler handler)
		{
		}
	}

	public abstract class AjaxHandler : IHttpHandler
	{
		private readonly Type type;
		private readonly MethodInfo method;

		protected AjaxHandler(Type type, MethodInfo method)
		{
			this.type = type;
			this.method = method;
		}

		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			JavaScriptSerializer json = new JavaScriptSerializer();
			object value = null;
			string error = null;
			try
			{
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				object[] posted = body.Trim() == "" ? new object[0] : json.Deserialize<object[]>(body);
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = new object[parameters.Length];
				for (int i = 0; i < args.Length; i++)
					args[i] = i < posted.Length && posted[i] != null ? Convert.ChangeType(posted[i], parameters[i].ParameterType) : null;
				value = method.Invoke(Activator.CreateInstance(type), args);
			}
			catch (Exception e)
			{
				error = (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
			}
			context.Response.ContentType = "application/json";
			context.Response.Write(json.Serialize(new { value = value, error = error }));
		}
	}

	public class ReadOnlyHandler : AjaxHandler, IReadOnlySessionState
	{
		public ReadOnlyHandler(Type type, MethodInfo method) : base(type, method) { }
	}

	public class ReadWriteHandler : AjaxHandler, IRequiresSessionState
	{
		public ReadWriteHandler(Type type, MethodInfo method) : base(type, method) { }
	}
}
