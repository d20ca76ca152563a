// Shared page script (plain JavaScript, no library).
// web.post(url, params)          posts form fields, answers the parsed JSON (or text);
// web.save(url, model, action)   posts json={"jsonEntity":"<model JSON>","action":...,"keyid":...} (WebRequestModel);
// web.grid({table, form, url, columns:[{field, title, formatter(value,row)}], rows, loaded(data), state})
//   fills <table id=table> from url, which answers {total, rows, footer}, then calls loaded with the answer; it starts from
//   state, the {page, rows, sort, order} of the grid it replaces (its .state), where given. The non-empty fields of
//   <form id=form> (and a select's chosen empty option) are sent as the filter rules [{Field, Value, Operator}] (Operator from the
//   field's data-op, default "eq"; Group from its data-group, default 0), with page, rows, sort and order. Submitting the form loads page 1.
var web = (function () {
    function post(url, params) {
        var body = params instanceof FormData ? params : new URLSearchParams(params || {});
        return fetch(url, { method: "POST", body: body, credentials: "same-origin",
                            headers: { "X-Requested-With": "XMLHttpRequest" } })
            .then(function (res) {
                if (res.headers.get("SESSIONSTATUS") === "TIMEOUT") {
                    top.location.href = "/Account/LogOn";
                    throw new Error("TIMEOUT");
                }
                return res.text();
            })
            .then(function (text) { try { return JSON.parse(text); } catch (e) { return text; } });
    }

    function save(url, model, action, keyid) {
        var json = { jsonEntity: JSON.stringify(model) };
        if (action) json.action = action;
        if (keyid !== undefined) json.keyid = keyid;
        return post(url, { json: JSON.stringify(json) });
    }

    function filterOf(form) {
        var rules = [];
        if (!form) return rules;
        Array.prototype.forEach.call(form.elements, function (el) {
            if (!el.name || (el.value === "" && el.type !== "select-one") || ((el.type === "checkbox" || el.type === "radio") && !el.checked)) return;
            rules.push({ Field: el.name, Value: el.value, Operator: el.getAttribute("data-op") || "eq",
                         Group: +(el.getAttribute("data-group") || 0), Index: rules.length, Connector: "and" });
        });
        return rules;
    }

    function grid(o) {
        var table = document.getElementById(o.table), form = o.form && document.getElementById(o.form);
        var state = o.state || { page: 1, rows: o.rows || 20, sort: "", order: "" };
        var head = "<thead><tr>" + o.columns.map(function (c) {
            return '<th data-field="' + c.field + '">' + c.title + "</th>";
        }).join("") + "</tr></thead><tbody></tbody><tfoot></tfoot>";
        table.className = "grid";
        table.innerHTML = head;
        var pager = document.createElement("div");
        table.parentNode.insertBefore(pager, table.nextSibling);

        function cells(row) {
            return o.columns.map(function (c) {
                var v = row[c.field];
                var td = document.createElement("td");
                td.textContent = c.formatter ? c.formatter(v, row) : (v === null || v === undefined ? "" : v);
                return td;
            });
        }
        function fill(section, rows) {
            section.innerHTML = "";
            (rows || []).forEach(function (row) {
                var tr = document.createElement("tr");
                cells(row).forEach(function (td) { tr.appendChild(td); });
                section.appendChild(tr);
            });
        }
        function load(page) {
            if (page) state.page = page;
            var params = { page: state.page, rows: state.rows, sort: state.sort, order: state.order,
                           filter: JSON.stringify(filterOf(form)) };
            return post(o.url, params).then(function (data) {
                data = data || {};
                fill(table.tBodies[0], data.rows);
                fill(table.tFoot, data.footer);
                var pages = Math.max(1, Math.ceil((data.total || 0) / state.rows));
                pager.innerHTML = "";
                [["上一页", state.page - 1], ["下一页", state.page + 1]].forEach(function (b) {
                    var btn = document.createElement("button");
                    btn.type = "button";
                    btn.textContent = b[0];
                    btn.disabled = b[1] < 1 || b[1] > pages;
                    btn.onclick = function () { load(b[1]); };
                    pager.appendChild(btn);
                });
                pager.appendChild(document.createTextNode(" 第 " + state.page + " / " + pages + " 页，共 " + (data.total || 0) + " 条"));
                if (o.loaded) o.loaded(data);
                return data;
            });
        }
        table.tHead.onclick = function (e) {
            var f = e.target.getAttribute("data-field");
            if (!f) return;
            state.order = state.sort === f && state.order === "asc" ? "desc" : "asc";
            state.sort = f;
            load(1);
        };
        if (form) form.onsubmit = function (e) { e.preventDefault(); load(1); };
        load(state.page);
        return { load: load, state: state };
    }

    return { post: post, save: save, grid: grid };
})();
