/*
 * Builds the text of a page that reports the datasets in Support.RepositoryRegistry.AllDataSets
 * and the repositories inside each one. GetRepositories first reads the query string into the
 * columns set and the printHtmlHeader flag, and only then picks a renderer, because the HTML path
 * reads columns in ReportAsHtml and AsHtmlString. The HTML report nests one list per dataset with
 * one item per repository. The plain report is a single comma-joined line of file names and server
 * URLs. Column text for SimpleRepository items comes from ColumnToString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Transactional;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class RepositoryList : System.Web.UI.Page
    {
        private const string Separator = ", ";
        private const string SvrSeparator = " - ";
        /// <summary>
        /// Columns shown for each SimpleRepository in the HTML report; the plain index list ignores
        /// it.
        /// </summary>
        private Set<Column> columns;
        /// <summary>
        /// True selects the HTML report, false the comma-separated index list.
        /// </summary>
        private bool printHtmlHeader;

        /// <summary>
        /// Member names double as query-string keys and as the labels printed on the HTML "Format:"
        /// line, so renaming one changes the page's URL interface.
        /// </summary>
        public enum Column
        {
            vendor,
            name,
            country,
            file,
        }


        /// <summary>
        /// Columns and format must be set up before rendering, since both depend on the current
        /// request.
        /// </summary>
        public string GetRepositories()
        {
            SetupColumnsAndHeader();

            var files = Support.RepositoryRegistry.AllDataSets;

            return printHtmlHeader ? ReportAsHtml(files) : ReportAsIndexList(files);
        }

        /// <summary>
        /// Starts from vendor, name and file, and lets each query key named after a column override
        /// that default. "yes" adds the column and any other non-empty value removes it. For
        /// example, ?country=yes&amp;vendor=no yields name, file and country. A missing or empty
        /// format, or exactly "html", selects HTML; any other format value gives the index list.
        /// </summary>
        void SetupColumnsAndHeader()
        {
            columns = new Set<Column> { Column.vendor, Column.name, Column.file };
            printHtmlHeader = string.IsNullOrEmpty(Request.QueryString["format"]) ||
                            Request.QueryString["format"].Equals("html");


            foreach (Column col in Enum.GetValues(typeof(Column)))
            {
                if (!string.IsNullOrEmpty(Request.QueryString[col.ToString()]))
                {
                    if (Request.QueryString[col.ToString()].Equals("yes"))
                    {
                        columns.Add(col);
                    }
                    else
                    {
                        columns.Remove(col);
                    }
                }

            }
            // If every column is switched off, file is restored so each list item still shows
            // something.
            if (columns.Count == 0)
                columns.Add(Column.file);
        }

        /// <summary>
        /// Flattens all repositories of all datasets into one comma-joined string. A
        /// GeoStreamRepository contributes all its server URLs, joined with the same comma, so the
        /// output cannot tell where one repository ends and the next begins.
        /// </summary>
        static string ReportAsIndexList(ICollection<DataSet> datasets)
        {
            List<string> reps = new List<string>(datasets.Count);
            foreach (var dataset in datasets)
            {
                dataset.Repository.ForAllRepositories((rep) =>
                    {
                        if (rep is SimpleRepository)
                            reps.Add(((SimpleRepository)rep).FileName);
                        else if (rep is TransactionalRepository)
                            reps.Add(((TransactionalRepository)rep).FileName);
                        else if (rep is GeoStreamRepository)
                            reps.Add(String.Join(",", ((GeoStreamRepository)rep).ServerURLs));
                        else
                            reps.Add("Unrecognized repository type");
                    }
                );
            }
            return String.Join(",", reps.ToArray());
        }

        string ReportAsHtml(ICollection<DataSet> datasets)
        {
            // An empty collection yields only a heading, without the Format line or any list.
            if (datasets.Count > 0)
            {
                var sb = new StringBuilder();
                sb.AppendLine("<h4>All Available Datasets:</h4>");

                sb.Append("Format: " + String.Join(SvrSeparator, ArrayUtils.ConvertAll(columns, delegate(Column column) { return column.ToString(); })));

                sb.AppendLine("<ul>");
                sb.Append(String.Concat((ArrayUtils.ConvertAll(datasets, ReportDataSetAsHtml))));
                sb.AppendLine("</ul>");
                return sb.ToString();
            }
            return "<h4>There are no datasets loaded</h4>";
        }

        /// <summary>
        /// Renders one dataset heading, including its hash string, followed by a nested list of its
        /// repositories. If ForAllRepositories throws OverlappingRegionsException, the partly built
        /// text is discarded and only an error paragraph is returned for this dataset. The finally
        /// block still runs, but it appends to a builder that is never returned in that case.
        /// </summary>
        string ReportDataSetAsHtml(DataSet dataSet)
        {
            var sb = new StringBuilder();
            sb.AppendLine(String.Format("<h4>Dataset name: {0} --- Dataset hash: {1}</h4>", dataSet.Name, dataSet.Repository.DatasetHashCodeString));
            sb.AppendLine("<ul>");
            try
            {
                dataSet.Repository.ForAllRepositories((rep) =>
                {
                    if (rep is SimpleRepository)
                        sb.Append(AsHtmlString((SimpleRepository)rep));
                    else if (rep is TransactionalRepository)
                        sb.Append(AsHtmlString((TransactionalRepository)rep));
                    else if (rep is GeoStreamRepository)
                        sb.Append(AsHtmlString("GeoStream repository not expected here"));
                    else
                        sb.Append(AsHtmlString("Unsupported repository type"));
                }
                );
            }
            catch (Zennetia.SyraLor.Exceptions.OverlappingRegionsException e)
            {
                return "<p>Error in dataset: " + e.Message + "</p>\n";
            }
            finally
            {
                sb.Append("</ul>");
            }

                         
            return sb.ToString();
        }

        /// <summary>
        /// Joins the selected column values with " - " in the set's enumeration order, which
        /// matches the header's Format line because both iterate the same columns.
        /// </summary>
        string AsHtmlString(SimpleRepository rep)
        {
            return AsHtmlString(String.Join(SvrSeparator, ArrayUtils.ConvertAll(columns,
                delegate(Column column) { return ColumnToString(rep, column); })));
        }

        /// <summary>
        /// Transactional repositories always show just their file name and ignore the selected
        /// columns.
        /// </summary>
        string AsHtmlString(TransactionalRepository rep)
        {
            return AsHtmlString("Transactional repository at " + rep.FileName);
        }

        string AsHtmlString(string str)
        {
            return "<li>\n" + str + "\n</li>";

        }

        /// <summary>
        /// Each call returns the text of one column. A repository with no countries, an empty
        /// vendor or an empty name gets a placeholder text instead of an empty field.
        /// </summary>
        static string ColumnToString(SimpleRepository rep, Column column)
        {
            var sb = new StringBuilder();
            switch (column)
            {
                case Column.country:
                    sb.Append(rep.Countries.Length > 0 ? String.Join(Separator, ArrayUtils.ConvertAll(rep.Countries, delegate(Country cn) { return cn.ToString(); })) : "No countries listed");
                    break;

                case Column.file:
                    sb.Append(rep.FileName);
                    break;

                case Column.vendor:
                    string vendorName = rep.VendorName;
                    sb.Append(String.IsNullOrEmpty(vendorName) ? "Unknown Vendor" : vendorName);
                    break;

                case Column.name:
                    string repositoryName = rep.Name;
                    sb.Append(String.IsNullOrEmpty(repositoryName) ? "Unnamed repository" : repositoryName);
                    break;
            }

            return sb.ToString();

        }

    }
}
