// Included by every page: connects to the server's Document named after the page, evaluates
// what it sends and sends back answers, events and script errors.
var scot = {
  n: {},
  timers: {},
  send: function (text) {
    scot.socket.send(text);
  },
  // sends these events of the element back as e<key>:<event>:<clientX>:<clientY>
  on: function (element, key, names) {
    ["click", "mousedown", "mouseup", "mousemove", "mouseout", "change"].forEach(function (name) {
      element["on" + name] = names.split(",").indexOf(name) < 0 ? null : function (e) {
        scot.send("e" + key + ":" + name + ":" + e.clientX + ":" + e.clientY);
      };
    });
  },
  timer: function (key, interval) {
    clearInterval(scot.timers[key]);
    if (interval)
      scot.timers[key] = setInterval(function () { scot.send("e" + key + ":tick"); }, interval);
  }
};

window.addEventListener("load", function () {
  var page = location.pathname.replace(/^\/|\.htm$/gi, "") || "index";
  scot.socket = new WebSocket("ws://" + location.host + "/" + page + location.search);
  // x:<statement> is evaluated, q<id>:<expression> is answered with a<id>:<value>
  scot.socket.onmessage = function (m) {
    var colon = m.data.indexOf(":"), value;
    try {
      value = (0, eval)(m.data.substring(colon + 1));
    } catch (e) {
      scot.send((e instanceof SyntaxError ? "s" : "r") + e.message);
    }
    if (m.data.charAt(0) == "q")
      scot.send("a" + m.data.substring(1, colon) + (value == null ? "" : ":" + value));
  };
});
