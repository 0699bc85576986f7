/*
 * Fetches named log components from OpenLogService once, when the type is initialized, and exposes
 * them as static read-only fields. Loggers across the server use them to tag messages by area, as
 * the caches here do with GetLogger(PortalLogComponents.Core, type). Each field's name matches the
 * string passed to GetComponent.
 */
namespace com.dalrilia.server.impl.core
{

	using OpenLogComponent = com.dalrilia.openlog.OpenLogComponent;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	/// <summary>
	/// Used to define log components that can be logged with the OpenLogger
	/// </summary>
	public class PortalLogComponents
	{
	  /// <summary>
	  /// Fields are filled in declaration order on first use of the class; adding a component needs
	  /// only another field with its name.
	  /// </summary>
	  public static readonly OpenLogComponent Search = OpenLogService.GetComponent("Search");
	  public static readonly OpenLogComponent Job = OpenLogService.GetComponent("Job");
	  public static readonly OpenLogComponent SOAP = OpenLogService.GetComponent("SOAP");
	  public static readonly OpenLogComponent Admin = OpenLogService.GetComponent("Admin");
	  /// <summary>
	  /// Generic portal log component
	  /// </summary>
	  public static readonly OpenLogComponent Core = OpenLogService.GetComponent("Core");
	  public static readonly OpenLogComponent Directory = OpenLogService.GetComponent("Directory");
	  public static readonly OpenLogComponent AuthProvider = OpenLogService.GetComponent("AuthProvider");
	  public static readonly OpenLogComponent PortletProvider = OpenLogService.GetComponent("PortletProvider");
	  public static readonly OpenLogComponent User = OpenLogService.GetComponent("User");
	  public static readonly OpenLogComponent Property = OpenLogService.GetComponent("Property");
	  public static readonly OpenLogComponent Community = OpenLogService.GetComponent("Community");
	  public static readonly OpenLogComponent XUI = OpenLogService.GetComponent("XUI");
	  public static readonly OpenLogComponent WebService = OpenLogService.GetComponent("WebService");
	  public static readonly OpenLogComponent Transformers = OpenLogService.GetComponent("Transformers");
	  public static readonly OpenLogComponent Condition = OpenLogService.GetComponent("Condition");
	  public static readonly OpenLogComponent HTTPTrace = OpenLogService.GetComponent("HTTPTrace");
	  public static readonly OpenLogComponent Migration = OpenLogService.GetComponent("Migration");
	  public static readonly OpenLogComponent JobLog = OpenLogService.GetComponent("JobLog");
	}

}
