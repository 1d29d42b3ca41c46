/*
 * Scrapes the taxpayer's own fiscal record from the SAT portal with a hidden WebBrowser and stores
 * it in the database through the business-layer classes. Start creates the business-layer objects,
 * sets CurrentStep to Login and navigates to the login page. Every later page load raises
 * DocumentCompleted, which runs the Perform method for the current step; that method reads the
 * page, saves what changed, sets the next step and either navigates on or fires a form change that
 * causes another load. The branches, tax-profile and complementary pages are walked option by
 * option using index fields and the changeOption/changeSubOption flags, which alternate between
 * choosing an option and reading the refreshed table. An exception inside a step is wrapped with
 * the method name and handed to ProcessError, and PerformLogOut ends the run.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Linq;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Step state lives partly in the static CurrentStep and partly in instance fields, so a run
    /// depends on DocumentCompleted events arriving in page order.
    /// </summary>
    public class CLS_SATInformacionFiscal : CLS_SatWebBase
    {
        /// <summary>
        /// Tags this sync as the InformacionFiscal process for the base class.
        /// </summary>
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.InformacionFiscal;
        /// <summary>
        /// These business-layer objects are created in Start, not in the constructors, so the
        /// Perform and Get methods need Start to have run first.
        /// </summary>
        private CLS_DatosIdentificacion_BAL datosIdentificacionBAL;
        private CLS_SucursalEstablecimiento_BAL sucursalEstablecimientoBAL;
        private CLS_Regimen_BAL regimenBAL;
        private CLS_ActividadEconomica_BAL actividadEconomicaBAL;
        private CLS_Obligacion_BAL obligacionBAL;
        private CLS_InformacionComplementaria_BAL informacionComplementariaBAL;

        /// <summary>
        /// True once an option of the current page's main control (branch-type radio, tax-profile
        /// select or complementary select) has been chosen and the refreshed page is awaited. Each
        /// page moves to the next one while this is false, so the next page starts by choosing its
        /// first option.
        /// </summary>
        private bool changeOption = false;
        /// <summary>
        /// Used only on the branches page: true once a state has been selected and its table is
        /// awaited.
        /// </summary>
        private bool changeSubOption = false;
        /// <summary>
        /// Set by PerformIdentification or PerformFiscalLocation when page data differs from the
        /// stored record; PerformFiscalLocation reads it to decide whether to save.
        /// </summary>
        private bool hasChange = false;

        /// <summary>
        /// Starts at 1, so option 0 of the tax-profile select is never read.
        /// </summary>
        private int taxProfileIndex = 1;
        /// <summary>
        /// Starts at 1, so option 0 of the complementary-data select is never read.
        /// </summary>
        private int complementaryDataIndex = 1;
        /// <summary>
        /// Index of the branch-type radio button; 0 maps to status "Abierta" and any higher index
        /// maps to "Cerrada" in GetBranchesOrEstablishments.
        /// </summary>
        private int branchesTypeIndex = 0;
        /// <summary>
        /// Index into the state select; starts at 1 and is reset to 1 for each branch type.
        /// </summary>
        private int branchesStateIndex = 1;

        /// <summary>
        /// Loaded or built on the identification page and completed and saved on the
        /// fiscal-location page, so PerformFiscalLocation relies on PerformIdentification having
        /// filled it.
        /// </summary>
        private CLS_DatosIdentificacion_Info datosIdentificacionInfo;

        /// <summary>
        /// Static, so it is shared by every instance of this class; DocumentCompleted switches on
        /// it.
        /// </summary>
        public static CLS_SATInformacionFiscal.Steps CurrentStep;

        #region Constructors
        public CLS_SATInformacionFiscal() : base() { }
        public CLS_SATInformacionFiscal(WebBrowser webBrowser) : base(webBrowser) { }
        #endregion Constructors

        #region Functions, Methods
        /// <summary>
        /// Starts the browser-driven scrape and, when WaitForFinish is set, blocks until the event
        /// chain finishes or times out. Errors recorded through ProcessError during the events show
        /// up here as a non-empty ErrorMessage and are rethrown to the caller. The catch keeps only
        /// the message text of any exception.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                // The six business-layer objects share ConnectionString and are recreated on each
                // call to Start.
                datosIdentificacionBAL = new CLS_DatosIdentificacion_BAL(ConnectionString);
                sucursalEstablecimientoBAL = new CLS_SucursalEstablecimiento_BAL(ConnectionString);
                regimenBAL = new CLS_Regimen_BAL(ConnectionString);
                actividadEconomicaBAL = new CLS_ActividadEconomica_BAL(ConnectionString);
                obligacionBAL = new CLS_Obligacion_BAL(ConnectionString);
                informacionComplementariaBAL = new CLS_InformacionComplementaria_BAL(ConnectionString);
                // FielConfig supplies the RFC typed into the login form.
                FielConfig = fielConfig;

                IsFinished = false;
                // CurrentStep must be Login before Navigate, because the load raised by that
                // navigation reads it to choose PerformLogin.
                CurrentStep = CLS_SATInformacionFiscal.Steps.Login;
                HideWebBrowser.Navigate(Links.LoginPage);

                // When WaitForFinish is false, Start returns right away and the scrape continues
                // through browser events.
                if (WaitForFinish)
                {
                    if (TimeOut > 0)
                    {
                        // With a positive TimeOut the wait is bounded; IsFinished still false
                        // afterwards means the steps did not reach ProcessFinished in time, and
                        // this is recorded as an error.
                        WaitToComplete(TimeOut);
                        if (!IsFinished)
                            ProcessError("Tiempo de espera finalizado.");
                    }
                    else
                        WaitToComplete();

                    // ErrorMessage is filled when ProcessError runs, either from the timeout above
                    // or from an exception caught in DocumentCompleted.
                    if (!string.IsNullOrEmpty(ErrorMessage))
                        throw new Exception(ErrorMessage);
                }
            }
            catch (Exception exception) { throw new Exception(exception.Message); }
        }

        /// <summary>
        /// Fills the login form with the RFC from FielConfig and the CIEC key from the default
        /// configuration row, submits it, and moves the step to OnIdentification so the page loaded
        /// after the submit goes to the login-error check.
        /// </summary>
        private void PerformLogin()
        {
            try
            {
                // The null-conditional means a missing configuration row gives null, which raises
                // the same "not configured" error as an empty key.
                string claveCiec = new CLS_Configuracion_BAL(ConnectionString).GetDefaultObject()?.ClaveCIEC;
                if (string.IsNullOrEmpty(claveCiec))
                    throw new Exception("No se tiene configurado la clave CIEC en el sistema.");

                HideWebBrowser.Document.GetElementById(Controls.Login.RFCInput).SetAttribute("value", FielConfig.RFC);
                HideWebBrowser.Document.GetElementById(Controls.Login.PasswordInput).SetAttribute("value", claveCiec);
                HideWebBrowser.Document.GetElementById(Controls.Login.FormLogin).InvokeMember("submit");
                // Set after the submit call; the load caused by the submit is handled by a later
                // DocumentCompleted, which then sees OnIdentification.
                CurrentStep = CLS_SATInformacionFiscal.Steps.OnIdentification;
            }
            catch (Exception exception) { throw new Exception($"PerformLogin: {exception.Message}"); }
        }

        /// <summary>
        /// Looks for a login error message on the page that loaded after the submit. It returns
        /// false when none is found and throws with the message text otherwise, so the caller
        /// continues only when login produced no message.
        /// </summary>
        private bool CheckForLoginError()
        {
            try
            {
                // Takes all td cells whose HTML contains the login label marker and reads the
                // third match (index 2). With fewer than three matches, ElementAtOrDefault gives
                // null and the result is an empty string, meaning no error. Example: a failed
                // login that re-renders the form with text in that third labelled cell yields
                // "CheckForLoginError: <text>", which DocumentCompleted prefixes again before
                // ProcessError.
                string result = HideWebBrowser.Document.GetElementsByTagName("td").Cast<HtmlElement>().Select(element => element).ToList()
                              .Where(element => element.OuterHtml.Contains(Controls.Login.LabelResult)).ToList()
                              .ElementAtOrDefault(2)?.InnerText?.Trim() ?? string.Empty;

                if (!string.IsNullOrEmpty(result))
                    throw new Exception(result);
                return false;
            }
            catch (Exception exception) { throw new Exception($"CheckForLoginError: {exception.Message}"); }
        }

        /// <summary>
        /// Reads the identification form, loads the stored record by RFC and situation date or
        /// builds a new one, then moves to the fiscal-location page. When the stored record's
        /// situation date differs from the page's, only the situation fields are refreshed and
        /// hasChange is set. Nothing is saved here; PerformFiscalLocation saves the combined
        /// record.
        /// </summary>
        private void PerformIdentification()
        {
            try
            {
                // With no input elements the expected form is absent, and the run ends through
                // PerformLogOut below.
                HtmlElementCollection elements = HideWebBrowser.Document.GetElementsByTagName("input");
                if (elements != null && elements.Count > 0)
                {
                    // Each field is taken from the first input carrying that name, trimmed.
                    string rfc = elements.GetElementsByName(Controls.Identification.RFCInput)?[0]?.GetAttribute("value")?.Trim();
                    string situationDate = elements.GetElementsByName(Controls.Identification.FechaSituacionInput)?[0]?.GetAttribute("value")?.Trim();
                    string constitutionDate = elements.GetElementsByName(Controls.Identification.FechaConstitucion)?[0]?.GetAttribute("value")?.Trim();
                    // Dates are day-first. For example, "05/03/2019" parses as 5 March 2019. An
                    // empty field becomes DateTime.MinValue, which is also the value used for the
                    // lookup.
                    DateTime dateSituation = !string.IsNullOrEmpty(situationDate)
                                           ? DateTime.ParseExact(situationDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)
                                           : DateTime.MinValue;
                    // A null result means no stored record matched, and a new object is built from
                    // the page.
                    datosIdentificacionInfo = datosIdentificacionBAL.GetEntityObjectByRFCAndSituationDate(rfc, dateSituation);

                    if (datosIdentificacionInfo == null)
                    {
                        datosIdentificacionInfo = new CLS_DatosIdentificacion_Info()
                        {
                            RazonSocial = elements.GetElementsByName(Controls.Identification.RazonSocialInput)?[0]?.GetAttribute("value")?.Trim(),
                            RFC = rfc,
                            FechaConstitucion = !string.IsNullOrEmpty(constitutionDate)
                                              ? DateTime.ParseExact(constitutionDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)
                                              : DateTime.MinValue,
                            Situacion = elements.GetElementsByName(Controls.Identification.SituacionInput)?[0]?.GetAttribute("value")?.Trim(),
                            DetalleSituacion = elements.GetElementsByName(Controls.Identification.DetalleSituacionInput)?[0]?.GetAttribute("value")?.Trim(),
                            FechaSituacion = dateSituation,
                        };
                    }
                    else if (datosIdentificacionInfo.FechaSituacion != dateSituation)
                    {
                        // Only situation, detail and situation date are refreshed; name, RFC and
                        // constitution date keep their stored values.
                        datosIdentificacionInfo.Situacion = elements.GetElementsByName(Controls.Identification.SituacionInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.DetalleSituacion = elements.GetElementsByName(Controls.Identification.DetalleSituacionInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.FechaSituacion = dateSituation;
                        hasChange = true;
                    }
                    // The step is set before Navigate so the fiscal-location load is handled by
                    // PerformFiscalLocation.
                    CurrentStep = CLS_SATInformacionFiscal.Steps.OnFiscalLocation;
                    HideWebBrowser.Navigate(Links.FiscalLocationPage);
                }
                else
                {
                    // Ends the run without saving when the identification inputs are missing.
                    PerformLogOut();
                    return;
                }
            }
            catch (Exception exception) { throw new Exception($"PerformIdentification: {exception.Message}"); }
        }

        /// <summary>
        /// Completes datosIdentificacionInfo with the fiscal address and contact data, saves it
        /// when it is new or anything changed, then moves to the branches page. The address block
        /// and each contact field are compared separately, so one changed phone number rewrites
        /// only that field.
        /// </summary>
        private void PerformFiscalLocation()
        {
            try
            {
                HtmlElementCollection elements = HideWebBrowser.Document.GetElementsByTagName("input");
                if (elements != null && elements.Count > 0)
                {
                    // The address-registration date uses the same day-first format, and an empty
                    // field gives DateTime.MinValue.
                    string altDate = elements.GetElementsByName(Controls.Identification.FechaAltaDomicilioInput)?[0]?.GetAttribute("value")?.Trim();
                    string phoneNumber = elements.GetElementsByName(Controls.Identification.TelFijoInput)?[0]?.GetAttribute("value")?.Trim();
                    string cellPhoneNumber = elements.GetElementsByName(Controls.Identification.TelMovilInput)?[0]?.GetAttribute("value")?.Trim();
                    string mail = elements.GetElementsByName(Controls.Identification.CorreoInput)?[0]?.GetAttribute("value")?.Trim();
                    DateTime dateAltDomicile = !string.IsNullOrEmpty(altDate)
                                             ? DateTime.ParseExact(altDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)
                                             : DateTime.MinValue;

                    // The whole address block is rewritten when the record is new (Id 0), when the
                    // stored address date differs from the page's, or when the stored state name
                    // is empty.
                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.FechaAltaDomicilio != dateAltDomicile.Date
                        || string.IsNullOrEmpty(datosIdentificacionInfo.NombreEntidadFederativa))
                    {
                        datosIdentificacionInfo.EstatusDomicilio = elements.GetElementsByName(Controls.Identification.EstatusDomicilioInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.EstatusContribuyenteDomicilio = elements.GetElementsByName(Controls.Identification.EstatusContribuyenteDomicilioInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.FechaAltaDomicilio = dateAltDomicile;
                        datosIdentificacionInfo.AD = elements.GetElementsByName(Controls.Identification.ADInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreEntidadFederativa = elements.GetElementsByName(Controls.Identification.NombreEntidadFederativaInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreMunicipio = elements.GetElementsByName(Controls.Identification.NombreMunicipioInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreLocalidad = elements.GetElementsByName(Controls.Identification.NombreLocalidadInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreColonia = elements.GetElementsByName(Controls.Identification.NombreColoniaInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreVialidad = elements.GetElementsByName(Controls.Identification.NombreVialidad)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NumeroExterior = elements.GetElementsByName(Controls.Identification.NumeroExteriorInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NumeroInterior = elements.GetElementsByName(Controls.Identification.NumeroInteriorInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.EntreCalle = elements.GetElementsByName(Controls.Identification.EntreCalleInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.YCalle = elements.GetElementsByName(Controls.Identification.YCalleInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.TipoVialidad = elements.GetElementsByName(Controls.Identification.TipoVialidadInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.CodigoPostal = elements.GetElementsByName(Controls.Identification.CodigoPostalInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.TipoInmueble = elements.GetElementsByName(Controls.Identification.TipoInmuebleInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.Referencias = elements.GetElementsByName(Controls.Identification.ReferenciasInput)?[0]?.GetAttribute("value")?.Trim();
                        hasChange = true;
                    }

                    // Plain string comparison, so a stored null and an empty page value count as
                    // different and cause a save.
                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.TelFijo != phoneNumber)
                    {
                        datosIdentificacionInfo.TelFijo = phoneNumber;
                        hasChange = true;
                    }

                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.TelMovil != cellPhoneNumber)
                    {
                        datosIdentificacionInfo.TelMovil = cellPhoneNumber;
                        hasChange = true;
                    }

                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.Correo != mail)
                    {
                        datosIdentificacionInfo.Correo = mail;
                        hasChange = true;
                    }

                    // Save runs for a new record or when this or the identification step set
                    // hasChange; unchanged records are not written again.
                    if (datosIdentificacionInfo.Id == 0 || hasChange)
                        datosIdentificacionBAL.Save(datosIdentificacionInfo);

                    // The step is set before Navigate so the branches page load is handled by
                    // PerformBranchesOrEstablishments.
                    CurrentStep = CLS_SATInformacionFiscal.Steps.OnBranchesOrEstablishments;
                    HideWebBrowser.Navigate(Links.BranchesOrEstablishmentsPage);
                }
                else
                {
                    // Without inputs the fiscal-location form is absent and the run ends; the
                    // identification data read earlier is not saved.
                    PerformLogOut();
                    return;
                }
            }
            catch (Exception exception) { throw new Exception($"PerformFiscalLocation: {exception.Message}"); }
        }

        /// <summary>
        /// Walks every branch type (radio buttons) and, within each, every state in the select from
        /// index 1, scraping the table for each pair. Choosing a state fires onchange, and the
        /// resulting page load re-enters here with changeSubOption true to read the table. Example:
        /// two radio options and a select of "Todas" plus three states visit (0,1), (0,2), (0,3),
        /// (1,1), (1,2), (1,3), then type index 2 exceeds the last index 1 and the step moves to
        /// the tax profile.
        /// </summary>
        private void PerformBranchesOrEstablishments()
        {
            try
            {
                if (!changeOption)
                {
                    HtmlElementCollection branchesRadioOptions = HideWebBrowser.Document.GetElementsByTagName("input")
                                                               ?.GetElementsByName(Controls.Branches.BranchesTypeInput);
                    // Past the last radio button, every branch type has been covered, and the step
                    // moves to the tax-profile page.
                    if (branchesTypeIndex > branchesRadioOptions.Count - 1)
                    {
                        CurrentStep = CLS_SATInformacionFiscal.Steps.OnTaxProfile;
                        HideWebBrowser.Navigate(Links.TaxProfilePage);
                        return;
                    }
                    // Clicks the radio for the current branch type, then pauses with Wait(1)
                    // before the state select is used.
                    branchesRadioOptions[branchesTypeIndex]?.InvokeMember("click");
                    Wait(1);
                    changeOption = true;
                }

                if (!changeSubOption)
                {
                    HtmlElement statesSelectOption = HideWebBrowser.Document.GetElementById(Controls.Branches.BranchesStateSelect);
                    // Past the last state option, this type is done: the next type is started with
                    // the state index back at 1 and both flags cleared.
                    if (branchesStateIndex > statesSelectOption.Children.Count - 1)
                    {
                        branchesTypeIndex++;
                        branchesStateIndex = 1;//en 0 esta Todas
                        changeOption = false;
                        changeSubOption = false;
                        // The recursive call clicks the next radio button in the same event,
                        // without waiting for a page load.
                        PerformBranchesOrEstablishments();
                        return;
                    }
                    // Marks the option as selected and then calls the select's onchange handler so
                    // the page refreshes the table for that state.
                    statesSelectOption.Children[branchesStateIndex].SetAttribute("selected", "true");
                    statesSelectOption.InvokeMember("onchange");
                    Wait(1);
                    // The next DocumentCompleted finds changeSubOption true and takes the read
                    // branch below.
                    changeSubOption = true;
                }
                else
                {
                    // The state name comes from the option that is still selected and is stored as
                    // EntidadFederativa for every row read.
                    string state = HideWebBrowser.Document.GetElementById(Controls.Branches.BranchesStateSelect)
                                                 ?.Children[branchesStateIndex]?.InnerText?.Trim();
                    GetBranchesOrEstablishments(state);
                    branchesStateIndex++;
                    changeSubOption = false;
                    // Advances to the next state at once in the same event; that call selects the
                    // next option and waits for its load.
                    PerformBranchesOrEstablishments();
                }
            }
            catch (Exception exception) { throw new Exception($"PerformBranchesOrEstablishments: {exception.Message}"); }
        }

        /// <summary>
        /// Saves the rows of the branches table for the given state. It returns without saving when
        /// the page's message span has text or the table has no rows. A stored branch found by
        /// number and status is left unchanged; otherwise a replacement object is saved.
        /// </summary>
        private void GetBranchesOrEstablishments(string State)
        {
            try
            {
                string resultMessage = HideWebBrowser.Document.GetElementById(Controls.Branches.ResultSpan)?.InnerText
                                    ?.Trim() ?? string.Empty;
                if (!string.IsNullOrEmpty(resultMessage))
                    return;

                HtmlElementCollection rows = HideWebBrowser.Document.GetElementById(Controls.Branches.BranchesTable)
                                          ?.GetElementsByTagName("tr");
                if (rows == null || rows.Count == 0)
                    return;

                foreach (HtmlElement row in rows)
                {
                    // Skips the header row, whose first cell reads "No".
                    if (row.Children[0].InnerText.Trim() == "No") continue;

                    // The first cell is the branch number; non-numeric text makes Convert.ToInt32
                    // throw, and the error is wrapped with this method's name.
                    int number = Convert.ToInt32(row.Children[0]?.InnerText?.Trim() ?? "0");
                    // Status follows the radio index: the first branch type is "Abierta" and any
                    // later one is "Cerrada".
                    string status = branchesTypeIndex == 0 ? "Abierta" : "Cerrada";
                    CLS_SucursalEstablecimiento_Info sucursalEstablecimientoInfo = sucursalEstablecimientoBAL.GetEntityObjectByNumberAndStatus(number, status);

                    if (sucursalEstablecimientoInfo == null || sucursalEstablecimientoInfo.Estatus != status)
                    {
                        // Carries over the found record's Id, or 0 when none was found, into the
                        // replacement object passed to Save.
                        int id = sucursalEstablecimientoInfo?.Id ?? 0;
                        // Columns 1 to 5 map to municipality, locality, neighbourhood, street and
                        // postal code.
                        sucursalEstablecimientoInfo = new CLS_SucursalEstablecimiento_Info()
                        {
                            Id = id,
                            Estatus = status,
                            EntidadFederativa = State,
                            No = number,
                            Municipio = row.Children[1]?.InnerText?.Trim(),
                            Localidad = row.Children[2]?.InnerText?.Trim(),
                            Colonia = row.Children[3]?.InnerText?.Trim(),
                            Vialidad = row.Children[4]?.InnerText?.Trim(),
                            CodigoPostal = row.Children[5]?.InnerText?.Trim()
                        };
                        sucursalEstablecimientoBAL.Save(sucursalEstablecimientoInfo);
                    }
                }
            }
            catch (Exception exception) { throw new Exception($"GetBranchesOrEstablishments: {exception.Message}"); }
        }

        /// <summary>
        /// Steps through the tax-profile select from index 1. Each option is selected and its
        /// onchange fired; on the next load the option text is passed to the three table readers,
        /// the index advances, and the next option is selected in the same event. Past the last
        /// option the step moves to the complementary-data page.
        /// </summary>
        private void PerformTaxProfile()
        {
            try
            {
                if (!changeOption)
                {
                    // When no options remain, navigation to the complementary-data page follows;
                    // changeOption is still false there, so that page starts by selecting its
                    // first option.
                    HtmlElement options = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.FiscalOptionSelect);
                    if (taxProfileIndex > options.Children.Count - 1)
                    {
                        CurrentStep = CLS_SATInformacionFiscal.Steps.OnComplementaryData;
                        HideWebBrowser.Navigate(Links.ComplementaryDataPage);
                        return;
                    }
                    options.Children[taxProfileIndex].SetAttribute("selected", "true");
                    options.InvokeMember("onchange");
                    // The next DocumentCompleted takes the else branch to read the tables for this
                    // option.
                    changeOption = true;
                }
                else
                {
                    // The option's visible text decides the column layout in the readers;
                    // "Historica" means the tables carry an end-date column.
                    string taxFiscalOption = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.FiscalOptionSelect)
                                                         ?.Children[taxProfileIndex]?.InnerText?.Trim();
                    GetRegimenes(taxFiscalOption);
                    GetActividadesEconomicas(taxFiscalOption);
                    GetObligaciones(taxFiscalOption);

                    taxProfileIndex++;
                    changeOption = false;
                    PerformTaxProfile();
                }
            }
            catch (Exception exception) { throw new Exception($"PerformTaxProfile: {exception.Message}"); }
        }

        /// <summary>
        /// Saves tax regimes from the regimes table, keyed by name and entry date.
        /// DateTime.MinValue in FechaBaja marks a regime with no end date. In the "Historica" view,
        /// a stored open regime gets its end date filled, and a new regime is stored with that end
        /// date. In any other view, new regimes are stored open and existing ones are not touched.
        /// </summary>
        private void GetRegimenes(string option)
        {
            try
            {
                HtmlElementCollection rows = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.RegimesTable)
                                          ?.GetElementsByTagName("tr");

                foreach (HtmlElement row in rows)
                {
                    // Skips the header row, whose first cell reads "Regímenes".
                    if (row.Children[0].InnerText.Trim() == "Regímenes") continue;

                    string name = row.Children[0]?.InnerText?.Trim();
                    // Entry dates are day-first while end dates are year-first. For example, an
                    // entry date of "01/02/2015" and an end date of "2020-06-30" both parse. A
                    // cell in the wrong format makes ParseExact throw, which is wrapped with this
                    // method's name.
                    DateTime entryDate = DateTime.ParseExact(row.Children[1]?.InnerText?.Trim(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    CLS_Regimen_Info regimenInfo = regimenBAL.GetEntityObjectByRegimenAndEntryDate(name, entryDate);

                    if (regimenInfo != null)
                    {
                        // Only a stored regime without an end date is updated, and only from the
                        // historic view.
                        if (regimenInfo.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            regimenInfo.FechaBaja = DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            regimenBAL.Save(regimenInfo);
                        }
                    }
                    else
                    {
                        regimenInfo = new CLS_Regimen_Info()
                        {
                            Regimen = name,
                            FechaAlta = entryDate,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                                                              : DateTime.MinValue
                        };
                        regimenBAL.Save(regimenInfo);
                    }
                }
            }
            catch (Exception exception) { throw new Exception($"GetRegimenes: {exception.Message}"); }
        }

        /// <summary>
        /// Saves economic activities with the same rules as GetRegimenes, plus a percentage. In the
        /// historic view the end date occupies column 2, so the percentage moves to column 3; in
        /// other views it is column 2. Example: a historic row reads end date from cell 2 and
        /// percentage from cell 3; a current row reads the percentage from cell 2.
        /// </summary>
        private void GetActividadesEconomicas(string option)
        {
            try
            {
                HtmlElementCollection rows = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.EconomicActivitiesTable)
                                          ?.GetElementsByTagName("tr");

                foreach (HtmlElement row in rows)
                {
                    // Skips the header row, whose first cell reads "Actividades económicas".
                    if (row.Children[0].InnerText.Trim() == "Actividades económicas") continue;

                    string name = row.Children[0]?.InnerText?.Trim();
                    DateTime entryDate = DateTime.ParseExact(row.Children[1]?.InnerText?.Trim(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    CLS_ActividadEconomica_Info actividadEconomicaInfo = actividadEconomicaBAL.GetEntityObjectByEconomicActivityAndEntryDate(name, entryDate);

                    if (actividadEconomicaInfo != null)
                    {
                        // An existing activity only gets its end date filled; its stored
                        // percentage is kept.
                        if (actividadEconomicaInfo.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            actividadEconomicaInfo.FechaBaja = DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            actividadEconomicaBAL.Save(actividadEconomicaInfo);
                        }
                    }
                    else
                    {
                        actividadEconomicaInfo = new CLS_ActividadEconomica_Info()
                        {
                            Actividad = name,
                            FechaAlta = entryDate,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                                                              : DateTime.MinValue,
                            Porcentaje = option == "Historica" ? Convert.ToInt32(row.Children[3]?.InnerText?.Trim()) : Convert.ToInt32(row.Children[2]?.InnerText?.Trim()),
                        };
                        actividadEconomicaBAL.Save(actividadEconomicaInfo);
                    }
                }
            }
            catch (Exception exception) { throw new Exception($"GetActividadesEconomicas: {exception.Message}"); }
        }

        /// <summary>
        /// Saves tax obligations keyed by name and entry date, using the same end-date rules as the
        /// other tables. Here the columns are: name, reason, legal basis, entry date (day-first)
        /// and, in the historic view, an end date (year-first) before the compliance period. That
        /// pushes the period from column 4 to column 5.
        /// </summary>
        private void GetObligaciones(string option)
        {
            try
            {
                HtmlElementCollection rows = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.ObligationsTable)
                                          ?.GetElementsByTagName("tr");

                Wait(2);
                // An absent or empty table ends this method quietly, unlike the regimes and
                // activities readers.
                if (rows == null || rows.Count == 0)
                    return;

                foreach (HtmlElement row in rows)
                {
                    // Skips the header row, whose first cell reads "Obligaciones".
                    if (row.Children[0].InnerText.Trim() == "Obligaciones") continue;

                    string name = row.Children[0]?.InnerText?.Trim();
                    DateTime entryDate = DateTime.ParseExact(row.Children[3]?.InnerText?.Trim(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    CLS_Obligacion_Info obligacionInfo = obligacionBAL.GetEntityObjectByObligationAndEntryDate(name, entryDate);
                    if (obligacionInfo != null)
                    {
                        // Only a stored obligation without an end date gets one, and only from the
                        // historic view.
                        if (obligacionInfo.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            obligacionInfo.FechaBaja = DateTime.ParseExact(row.Children[4]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            obligacionBAL.Save(obligacionInfo);
                        }
                    }
                    else
                    {
                        obligacionInfo = new CLS_Obligacion_Info()
                        {
                            Obligacion = name,
                            Motivo = row.Children[1]?.InnerText?.Trim(),
                            Fundamento = row.Children[2]?.InnerText?.Trim(),
                            FechaAlta = entryDate,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[4]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                                                              : DateTime.MinValue,
                            PeriodoCumplimiento = option == "Historica" ? row.Children[5]?.InnerText?.Trim()
                                                                        : row.Children[4]?.InnerText?.Trim(),
                        };
                        obligacionBAL.Save(obligacionInfo);
                    }
                }
            }
            catch (Exception exception) { throw new Exception($"GetObligaciones: {exception.Message}"); }
        }

        /// <summary>
        /// Steps through the complementary-data select from index 1 in the same select, read and
        /// advance pattern as PerformTaxProfile. After the last option it sets the Logout step and
        /// navigates once more, so that the next page load triggers PerformLogOut.
        /// </summary>
        private void PerformComplementaryData()
        {
            try
            {
                if (!changeOption)
                {
                    HtmlElement options = HideWebBrowser.Document.GetElementById(Controls.ComplementaryData.ComplementaryOptionSelect);
                    if (complementaryDataIndex > options.Children.Count - 1)
                    {
                        CurrentStep = CLS_SATInformacionFiscal.Steps.Logout;
                        // The page is loaded only to raise another DocumentCompleted in the Logout
                        // step.
                        HideWebBrowser.Navigate(Links.IdentificationDataPage);
                        return;
                    }
                    options.Children[complementaryDataIndex].SetAttribute("selected", "true");
                    options.InvokeMember("onchange");
                    changeOption = true;
                }
                else
                {
                    string complementaryOption = HideWebBrowser.Document.GetElementById(Controls.ComplementaryData.ComplementaryOptionSelect)
                                                 ?.Children[complementaryDataIndex]?.InnerText?.Trim();
                    // Reads the table for the option just loaded; its text decides whether an
                    // end-date column is present.
                    GetComplementarias(complementaryOption);

                    complementaryDataIndex++;
                    changeOption = false;
                    PerformComplementaryData();
                }
            }
            catch (Exception exception) { throw new Exception($"PerformComplementaryData: {exception.Message}"); }
        }

        /// <summary>
        /// Saves additional taxpayer attributes keyed by attribute name and entry date. In the
        /// "Historica" view, column 2 holds a year-first end date that closes an open stored
        /// attribute or is stored with a new one. In other views, new attributes are stored open
        /// with DateTime.MinValue and existing ones are left unchanged.
        /// </summary>
        private void GetComplementarias(string option)
        {
            try
            {
                HtmlElementCollection rows = HideWebBrowser.Document.GetElementById(Controls.ComplementaryData.ComplementaryTable)
                                          ?.GetElementsByTagName("tr");

                foreach (HtmlElement row in rows)
                {
                    // Skips the header row, whose first cell reads "Atributos adicionales del
                    // Contribuyente".
                    if (row.Children[0].InnerText.Trim() == "Atributos adicionales del Contribuyente") continue;

                    string name = row.Children[0]?.InnerText?.Trim();
                    DateTime entryDate = DateTime.ParseExact(row.Children[1]?.InnerText?.Trim(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    CLS_InformacionComplementaria_Info informacionComplementariaInfo = informacionComplementariaBAL.GetEntityObjectByAdditionalAttributeAndEntryDate(name, entryDate);

                    if (informacionComplementariaInfo != null)
                    {
                        if (informacionComplementariaInfo.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            informacionComplementariaInfo.FechaBaja = DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            informacionComplementariaBAL.Save(informacionComplementariaInfo);
                        }
                    }
                    else
                    {
                        informacionComplementariaInfo = new CLS_InformacionComplementaria_Info()
                        {
                            AtributoAdicional = name,
                            FechaAlta = entryDate,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                                                              : DateTime.MinValue
                        };
                        informacionComplementariaBAL.Save(informacionComplementariaInfo);
                    }
                }
            }
            catch (Exception exception) { throw new Exception($"GetComplementarias: {exception.Message}"); }
        }

        /// <summary>
        /// Ends the run by disposing the hidden browser and calling ProcessFinished. It is reached
        /// from the Logout step or when the identification or fiscal-location form has no inputs.
        /// </summary>
        private void PerformLogOut()
        {
            HideWebBrowser.Dispose();
            ProcessFinished();
        }
        #endregion Functions, Methods

        #region Events

        /// <summary>
        /// Evento del Web Browser de SAT, que se ejecuta cuando termina de cargar una página.
        /// </summary>
        /// <param name="sender">Objeto que envía el evento.</param>
        /// <param name="e">Argumentos que envía el evento.</param>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // A load without a document is ignored, and the step stays the same.
                if (HideWebBrowser.Document == null)
                    return;

                // Only a fully loaded top-level page drives a step. A load whose URL path differs
                // from the browser's current URL, such as a frame's, is ignored.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                    return;

                // Each Perform method sets CurrentStep before navigating or firing onchange, so
                // the next qualifying load lands in the right case.
                switch (CurrentStep)
                {
                    case CLS_SATInformacionFiscal.Steps.Login:
                        PerformLogin();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnIdentification:
                        // CheckForLoginError throws when the login produced a message, so
                        // identification is read only after a clean login.
                        if (!CheckForLoginError())
                            PerformIdentification();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnFiscalLocation:
                        PerformFiscalLocation();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnBranchesOrEstablishments:
                        PerformBranchesOrEstablishments();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnTaxProfile:
                        PerformTaxProfile();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnComplementaryData:
                        PerformComplementaryData();
                        break;
                    case CLS_SATInformacionFiscal.Steps.Logout:
                        PerformLogOut();
                        break;
                    // Unknown step values do nothing, and the run then waits with no further
                    // navigation.
                    default:
                        break;
                }
            }
            catch (Exception exception) { ProcessError($"SATWebBrowser_DocumentCompleted: {exception.Message}"); }
        }
        #endregion Events

        /// <summary>
        /// Steps are visited in the listed order; Logout follows OnComplementaryData even though
        /// its value is 10.
        /// </summary>
        public enum Steps
        {
            Login = 0,
            OnIdentification = 1,
            OnFiscalLocation = 2,
            OnBranchesOrEstablishments = 3,
            OnTaxProfile = 4,
            OnComplementaryData = 5,
            Logout = 10
        }

        /// <summary>
        /// Addresses of the portal pages. The identification-data page is used twice: after login
        /// it follows the submit, and at the end it is navigated to again only to trigger the
        /// Logout step.
        /// </summary>
        public struct Links
        {
            public const string LoginPage = "https://aplicaciones.sat.gob.mx/IdcSAT/";
            public const string IdentificationDataPage = "https://aplicaciones.sat.gob.mx/IdcSAT/ConsultaIDC";
            public const string FiscalLocationPage = "https://aplicaciones.sat.gob.mx/IdcSAT/ubicacionFiscal.faces";
            public const string BranchesOrEstablishmentsPage = "https://aplicaciones.sat.gob.mx/IdcSAT/sucursales.faces";
            public const string TaxProfilePage = "https://aplicaciones.sat.gob.mx/IdcSAT/fiscal.faces";
            public const string ComplementaryDataPage = "https://aplicaciones.sat.gob.mx/IdcSAT/complementaria.faces";
        }

        /// <summary>
        /// Ids and names of portal form elements. They are looked up with GetElementById or
        /// GetElementsByName, so a renamed element on the portal breaks the matching step.
        /// </summary>
        public struct Controls
        {
            /// <summary>
            /// LabelResult is not an id; CheckForLoginError matches it as a substring of each td
            /// cell's HTML.
            /// </summary>
            public struct Login
            {
                public const string RFCInput = "Ecom_User_ID";
                public const string PasswordInput = "Ecom_Password";
                public const string FormLogin = "login";
                public const string LabelResult = "SAT_PSEDITBOXLABEL";
            }
            /// <summary>
            /// Names of inputs on the identification form (idcForm) and the fiscal-location form
            /// (ubicacionForm). All are read with GetElementsByName over the page's input elements.
            /// </summary>
            public struct Identification
            {
                public const string RFCInput = "idcForm:_id17";
                public const string RazonSocialInput = "idcForm:_id20";
                public const string FechaConstitucion = "idcForm:_id30";
                public const string SituacionInput = "idcForm:_id9";
                public const string DetalleSituacionInput = "idcForm:_id11";
                public const string FechaSituacionInput = "idcForm:_id13";

                //DomicilioFiscal
                public const string EstatusDomicilioInput = "ubicacionForm:_id3";
                public const string EstatusContribuyenteDomicilioInput = "ubicacionForm:_id5";
                public const string FechaAltaDomicilioInput = "ubicacionForm:_id8";
                public const string ADInput = "ubicacionForm:_id10";
                public const string NombreEntidadFederativaInput = "ubicacionForm:_id13";
                public const string NombreMunicipioInput = "ubicacionForm:_id15";
                public const string NombreLocalidadInput = "ubicacionForm:_id18";
                public const string NombreColoniaInput = "ubicacionForm:_id20";
                public const string NombreVialidad = "ubicacionForm:_id23";
                public const string NumeroExteriorInput = "ubicacionForm:_id25";
                public const string NumeroInteriorInput = "ubicacionForm:_id27";
                public const string EntreCalleInput = "ubicacionForm:_id30";
                public const string YCalleInput = "ubicacionForm:_id32";
                public const string TipoVialidadInput = "ubicacionForm:_id35";
                public const string CodigoPostalInput = "ubicacionForm:_id37";
                public const string TipoInmuebleInput = "ubicacionForm:_id40";
                public const string TelFijoInput = "ubicacionForm:_id42";
                public const string TelMovilInput = "ubicacionForm:_id45";
                public const string CorreoInput = "ubicacionForm:_id47";
                public const string ReferenciasInput = "ubicacionForm:_id50";
            }
            /// <summary>
            /// The branch-type radio group, the state select, the message span that signals an
            /// empty result, and the branches table.
            /// </summary>
            public struct Branches
            {
                public const string BranchesTypeInput = "sucursalesForm:opcionTipoSucursal";
                public const string BranchesStateSelect = "sucursalesForm:opcionEntidad";
                public const string ResultSpan = "sucursalesForm:mensajeError";
                public const string BranchesTable = "sucursalesForm:tablaSucursales";
            }
            /// <summary>
            /// The option select plus the three tables read after each option is chosen.
            /// </summary>
            public struct TaxProfile
            {
                public const string FiscalOptionSelect = "fiscalForm:opcionInfo";
                //Regimenes
                public const string RegimesTable = "fiscalForm:tablaRegimenes";
                //ActividadesEconomicas
                public const string EconomicActivitiesTable = "fiscalForm:tablaActividades";
                //Obligaciones
                public const string ObligationsTable = "fiscalForm:tablaObligaciones";
            }
            /// <summary>
            /// The option select and the table of additional attributes read by GetComplementarias.
            /// </summary>
            public struct ComplementaryData
            {
                public const string ComplementaryOptionSelect = "complementariaForm:opcionInfo";
                public const string ComplementaryTable = "complementariaForm:tablaPadrones";
            }
        }
    }
}
