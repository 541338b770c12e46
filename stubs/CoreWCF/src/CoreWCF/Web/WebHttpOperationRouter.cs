// Stand-in for CoreWCF.WebHttp's dispatcher: maps each operation of a web endpoint's contract to an ASP.NET Core route (endpoint address + "/" + operation name), reads the parameters from the query (GET) or the JSON body (wrapped: one member a parameter; bare: the only parameter), calls the service and writes the result as JSON (wrapped: {"<Operation>Result": ...}).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CoreWCF.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace CoreWCF.Web
{
    internal static class WebHttpOperationRouter
    {
        public static void Map(IEndpointRouteBuilder endpoints, ServiceEndpointRegistration endpoint, Func<object> getInstance)
        {
            var basePath = endpoint.Address.AbsolutePath.TrimEnd('/');
            foreach (var method in GetContractMethods(endpoint.ContractType))
            {
                var webGet = method.GetCustomAttribute<WebGetAttribute>();
                var webInvoke = method.GetCustomAttribute<WebInvokeAttribute>();
                var httpMethod = webGet != null ? "GET" : (webInvoke?.Method ?? "POST");
                var explicitStyle = webGet?.IsBodyStyleSetExplicitly == true ? webGet.BodyStyle
                    : webInvoke?.IsBodyStyleSetExplicitly == true ? webInvoke.BodyStyle : (WebMessageBodyStyle?)null;
                var bodyStyle = explicitStyle ?? endpoint.WebHttpBehavior.DefaultBodyStyle;
                var operationName = GetOperationName(method);
                // The route is always the operation name; a UriTemplate on WebGet or WebInvoke is
                // ignored, unlike CoreWCF, which matches it.
                var route = basePath + "/" + operationName;

                endpoints.MapMethods(route, new[] { httpMethod }, context => Invoke(context, method, operationName, httpMethod, bodyStyle, getInstance));
            }
        }

        private static IEnumerable<MethodInfo> GetContractMethods(Type contractType)
        {
            // Every public method counts here, unlike CoreWCF, which exposes only those marked
            // OperationContract.
            return new[] { contractType }.Concat(contractType.GetInterfaces()).SelectMany(t => t.GetMethods()).Where(m => !m.IsSpecialName);
        }

        private static string GetOperationName(MethodInfo method)
        {
            // The contract's [OperationContract(Name = ...)] renames the operation.
            var operationContract = method.GetCustomAttributes().FirstOrDefault(a => a.GetType().Name == "OperationContractAttribute");
            var name = operationContract?.GetType().GetProperty("Name")?.GetValue(operationContract) as string;
            return string.IsNullOrEmpty(name) ? method.Name : name;
        }

        private static async Task Invoke(HttpContext context, MethodInfo method, string operationName, string httpMethod,
            WebMessageBodyStyle bodyStyle, Func<object> getInstance)
        {
            var parameters = method.GetParameters();
            object[] arguments;
            try
            {
                arguments = httpMethod == "GET"
                    ? ReadQueryArguments(context.Request.Query, parameters)
                    : await ReadBodyArguments(context.Request, parameters, bodyStyle);
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is NotSupportedException || ex is System.Runtime.Serialization.SerializationException)
            {
                await WriteError(context, StatusCodes.Status400BadRequest, ex.Message);
                return;
            }

            object result;
            try
            {
                result = method.Invoke(getInstance(), arguments);
                if (result is Task task)
                {
                    await task;
                    result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result")?.GetValue(task) : null;
                }
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                var status = ex.InnerException is FaultException ? StatusCodes.Status400BadRequest : StatusCodes.Status500InternalServerError;
                await WriteError(context, status, ex.InnerException.Message);
                return;
            }

            var resultType = GetResultType(method.ReturnType);
            // Always JSON here, unlike CoreWCF, which follows the operation's request and response
            // format and defaults to XML.
            context.Response.ContentType = "application/json; charset=utf-8";
            if (resultType == null)
            {
                return;
            }

            var json = Serialize(resultType, result);
            var wrapResponse = bodyStyle == WebMessageBodyStyle.Wrapped || bodyStyle == WebMessageBodyStyle.WrappedResponse;
            await context.Response.WriteAsync(wrapResponse ? "{\"" + operationName + "Result\":" + json + "}" : json);
        }

        private static Type GetResultType(Type returnType)
        {
            if (returnType == typeof(void) || returnType == typeof(Task))
            {
                return null;
            }

            return returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>)
                ? returnType.GetGenericArguments()[0]
                : returnType;
        }

        private static object[] ReadQueryArguments(IQueryCollection query, ParameterInfo[] parameters)
        {
            return parameters.Select(p =>
            {
                if (!query.TryGetValue(p.Name, out var values))
                {
                    return DefaultOf(p.ParameterType);
                }

                var text = values.ToString();
                var converter = TypeDescriptor.GetConverter(p.ParameterType);
                return converter.CanConvertFrom(typeof(string)) && p.ParameterType != typeof(object)
                    ? converter.ConvertFromInvariantString(text)
                    : Deserialize(p.ParameterType, text);
            }).ToArray();
        }

        private static async Task<object[]> ReadBodyArguments(HttpRequest request, ParameterInfo[] parameters, WebMessageBodyStyle bodyStyle)
        {
            string body;
            using (var reader = new StreamReader(request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }

            if (parameters.Length == 0)
            {
                return Array.Empty<object>();
            }

            var wrappedRequest = bodyStyle == WebMessageBodyStyle.Wrapped || bodyStyle == WebMessageBodyStyle.WrappedRequest;
            if (!wrappedRequest)
            {
                if (parameters.Length > 1)
                {
                    throw new NotSupportedException("A bare request body carries one parameter only.");
                }

                return new[] { string.IsNullOrWhiteSpace(body) ? DefaultOf(parameters[0].ParameterType) : Deserialize(parameters[0].ParameterType, body) };
            }

            if (string.IsNullOrWhiteSpace(body))
            {
                return parameters.Select(p => DefaultOf(p.ParameterType)).ToArray();
            }

            using (var document = JsonDocument.Parse(body))
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new FormatException("A wrapped request body is a JSON object with one member a parameter.");
                }

                return parameters.Select(p =>
                    document.RootElement.TryGetProperty(p.Name, out var element)
                        ? Deserialize(p.ParameterType, element.GetRawText())
                        : DefaultOf(p.ParameterType)).ToArray();
            }
        }

        private static object Deserialize(Type type, string json)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return new DataContractJsonSerializer(type).ReadObject(stream);
            }
        }

        private static string Serialize(Type type, object value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(type).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static Task WriteError(HttpContext context, int statusCode, string message)
        {
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(JsonSerializer.Serialize(message ?? string.Empty, typeof(string)));
        }
    }
}
