// Stand-in for the desktop "LocalBridge" that the test-report generator (TestReportGenerator) and its template editor
// call through JsService: on the desktop it runs the Python report runner, InfluxDB and an AI model, and opens folders.
// None of that exists on this machine, so every call answers so, in the JSON shape the callers parse.
window.LocalBridge = {
    call: (source, method, apiName, body) =>
        JSON.stringify({ Body: {}, error: `LocalBridge ${source}/${method} ${apiName}: not available on this machine` }),
    execute: (request) =>
        JSON.stringify({ error: `LocalBridge ${request.Scope}/${request.Method} ${request.ApiName}: not available on this machine` })
};
