<%-- Stands in for the festival's FringeService2020.asmx: the endpoint of the replacement service class. --%>
<%@ WebService Language="C#" Class="FringeStub.FringeService2020" %>
