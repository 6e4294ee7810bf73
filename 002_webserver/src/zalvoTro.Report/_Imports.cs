/*
 * Gathers the component, MudBlazor and System namespaces the report code relies on; the class
 * itself carries no behaviour.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using MudBlazor.Services;
using System.ComponentModel.DataAnnotations;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace zalvoTro.Report
{
    public class _Imports
    {
        /// <summary>
        /// Has an empty body, so calling it does nothing.
        /// </summary>
        protected void Execute()
        {
        }
    }
}
