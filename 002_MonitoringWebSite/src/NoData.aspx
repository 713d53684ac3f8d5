<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
  <title>Monitoring - No data</title>
</head>
<body>
  <h1>No data</h1>
  <p>The monitoring server has recorded no data yet.</p>
  <p><a href="Home.aspx">Home</a></p>
</body>
</html>
