<%@ Application Language="C#" Inherits="Global" ClassName="BackendApplication" %>
